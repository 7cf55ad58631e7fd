/*
 * Unity component that supplies the `Mnist` wrapper for `NumberRecognitionBox`. In `Start` it uses
 * a `Model` assigned beforehand, or otherwise loads the serialized asset, and it disposes the
 * wrapper on destroy.
 */
using Unity.Barracuda;
using UnityEngine;
using WorkerFactory = Unity.Barracuda.WorkerFactory;

namespace TalreLin.NumberRecognitionBox.NumberRecognizer
{
    public class NumberRecognizerBarracuda : NumberRecognizerBase
    {
        [SerializeField] private NNModel nnModel;

        private Mnist mnist;
        private Model model;

        public Model Model
        {
            get => model;
            set => model = value;
        }

        private void Start()
        {
            if (Model == null)
                Model = ModelLoader.Load(nnModel);

            var workerType = WorkerFactory.Type.Auto;
            // Android and WebGL use the Burst CPU worker; every other platform lets Barracuda
            // choose automatically.
            if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.WebGLPlayer)
            {
                workerType = WorkerFactory.Type.CSharpBurst;
            }
            Debug.Log("barracuda worker type is " + workerType);

            mnist = new Mnist(Model, workerType);
        }

        private void OnDestroy()
        {
            mnist?.Dispose();
        }

        public override float[] Execute(Texture2D texture)
        {
            // `mnist` is built in `Start`, so this must not be called earlier.
            return mnist.GetResult(texture);
        }
    }
}
