/*
 * A generic holder that keeps the value passed to its constructor in data, which stays settable
 * afterwards.
 */
namespace Aplicativo
{
    public class c<T>
    {
        public T data { get; set; }
        public c(T data)
        {
            this.data = data;
        }
    }
}
