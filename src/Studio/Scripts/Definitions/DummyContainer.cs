/*
 * Holds one value in a public field, so the serializer can treat a primitive or string as an
 * object.
 */
namespace Studio.Scripts.Definitions
{
    public class DummyContainer<T>
    {
        public T Value;

        public DummyContainer()
        {
        }

        public DummyContainer(T value)
        {
            this.Value = value;
        }
    }
}
