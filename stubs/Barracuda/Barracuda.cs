// Stands in for Unity Barracuda (NNModel, Model, ModelLoader, WorkerFactory, IWorker, Tensor): a model is the ONNX bytes
// of the NNModel asset, and a worker runs them with ONNX Runtime.
// Written for this project from its callers (023 Mnist.cs and NumberRecognizerBarracuda.cs).
using System;
using System.Linq;
using Microsoft.ML.OnnxRuntime;
using UnityEngine;

namespace Unity.Barracuda
{
    /// <summary>The imported model asset: the ONNX file's bytes.</summary>
    public partial class NNModel : ScriptableObject
    {
        public byte[] modelData;
    }

    public partial class Model
    {
        internal readonly byte[] onnx;
        internal Model(byte[] onnx) { this.onnx = onnx; }
    }

    public static partial class ModelLoader
    {
        public static Model Load(NNModel model, bool verbose = false) => new Model(model.modelData);
    }

    /// <summary>Data and shape in Barracuda's order (batch, height, width, channels).</summary>
    public partial class Tensor : IDisposable
    {
        readonly float[] data;
        public int batch { get; }
        public int height { get; }
        public int width { get; }
        public int channels { get; }
        public int length => data.Length;

        public Tensor(int n, int h, int w, int c, float[] srcData)
        {
            batch = n; height = h; width = w; channels = c;
            data = srcData.Take(n * h * w * c).ToArray();
        }

        internal float[] Data => data;
        public float[] ToReadOnlyArray() => data;
        public void Dispose() { }
    }

    public interface IWorker : IDisposable
    {
        IWorker Execute(Tensor input);
        Tensor PeekOutput();
    }

    public static partial class WorkerFactory
    {
        public enum Type { Auto, CSharpBurst }

        public static IWorker CreateWorker(Type type, Model model, bool verbose = false) => new OnnxWorker(model);

        /// <summary>Feeds the input to the model's first input and keeps its first output.</summary>
        sealed class OnnxWorker : IWorker
        {
            readonly InferenceSession session;
            Tensor output;

            public OnnxWorker(Model model) { session = new InferenceSession(model.onnx); }

            public IWorker Execute(Tensor input)
            {
                var meta = session.InputMetadata.First();
                // The data is laid into the model's declared input shape; one open dimension (the batch) takes what is left.
                var dims = meta.Value.Dimensions.ToArray();
                var known = dims.Where(d => d > 0).Aggregate(1, (a, d) => a * d);
                for (var i = 0; i < dims.Length; i++) if (dims[i] <= 0) { dims[i] = input.length / known; known = input.length; }
                var value = OrtValue.CreateTensorValueFromMemory(input.Data, dims.Select(d => (long)d).ToArray());
                using (value)
                using (var options = new RunOptions())
                using (var results = session.Run(options, new[] { meta.Key }, new[] { value }, new[] { session.OutputMetadata.First().Key }))
                {
                    var scores = results[0].GetTensorDataAsSpan<float>().ToArray();
                    output = new Tensor(1, 1, 1, scores.Length, scores);
                }
                return this;
            }

            public Tensor PeekOutput() => output;
            public void Dispose() => session.Dispose();
        }
    }
}
