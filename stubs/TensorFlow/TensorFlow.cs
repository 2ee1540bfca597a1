// Stand-in for TensorFlowSharp (namespace TensorFlow): no TensorFlow runtime here, so importing a graph or running a session throws TFException; a TFTensor only keeps its array.
using System;

namespace TensorFlow
{
    public class TFException : Exception
    {
        public TFException(string message) : base(message)
        {
        }
    }

    public class TFOutput
    {
    }

    public class TFOperation
    {
        public TFOutput this[int idx] => new TFOutput();
    }

    public class TFGraph
    {
        public void Import(byte[] buffer, string prefix = "")
        {
            throw new TFException("TensorFlow is not available (stand-in): the model graph cannot be imported");
        }

        // The graph never holds an operation, since Import always fails.
        public TFOperation this[string name] => null;
    }

    public class TFTensor : IDisposable
    {
        readonly Array array;

        public TFTensor(Array array)
        {
            this.array = array;
        }

        public static implicit operator TFTensor(Array array)
        {
            return new TFTensor(array);
        }

        /// <summary>
        /// Returns the very array the tensor was made from and ignores jagged; TensorFlowSharp
        /// copies the tensor's data into a new array, jagged when asked.
        /// </summary>
        public object GetValue(bool jagged = false)
        {
            return array;
        }

        public void Dispose()
        {
        }
    }

    public class TFSession
    {
        public TFSession(TFGraph graph)
        {
            throw new TFException("TensorFlow is not available (stand-in): no session can run");
        }

        public Runner GetRunner()
        {
            return new Runner();
        }

        public void CloseSession()
        {
        }

        public class Runner
        {
            public Runner AddInput(TFOutput input, TFTensor value)
            {
                return this;
            }

            public Runner Fetch(params TFOutput[] outputs)
            {
                return this;
            }

            public TFTensor[] Run()
            {
                throw new TFException("TensorFlow is not available (stand-in): the graph cannot run");
            }
        }
    }
}
