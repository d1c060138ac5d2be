// Stand-in for TNet's List<T>: a plain growable list whose count is `size`.
namespace TNet
{
    public class List<T>
    {
        T[] buffer = new T[8];
        public int size;

        public T this[int i]
        {
            get { return buffer[i]; }
        }

        public void Add(T item)
        {
            if (size == buffer.Length)
            {
                System.Array.Resize(ref buffer, size * 2);
            }
            buffer[size++] = item;
        }
    }
}
