/*
 * Wraps a Barracuda worker created from a model. It owns the worker, freeing it in `Dispose`, and
 * turns a 28×28 texture into one inference call.
 */
using System;
using Unity.Barracuda;
using UnityEngine;

namespace TalreLin.NumberRecognitionBox.NumberRecognizer
{
    public class Mnist : IDisposable
    {
        private readonly IWorker worker;

        public Mnist(Model model, WorkerFactory.Type type)
        {
            var verbose = false;

            worker = WorkerFactory.CreateWorker(type, model, verbose);
        }

        public void Dispose()
        {
            worker?.Dispose();
        }

        public float[] GetResult(Texture2D inputTex)
        {
            const int inputNum = 28;
            var inputFloats = new float[inputNum * inputNum];

            for (var i = 0; i < inputNum; i++)
            {
                for (var j = 0; j < inputNum; j++)
                {
                    ////texture format is flipped
                    inputFloats[(inputNum - 1 - i) * inputNum + j] = inputTex.GetPixel(j, i).r;
                }
            }

            // Shape: batch 1, height 28, width 28, one channel.
            var input = new Tensor(1, inputNum, inputNum, 1, inputFloats);
            worker.Execute(input);
            var output = worker.PeekOutput().ToReadOnlyArray();
            input.Dispose();

            return output;
        }
    }
}
