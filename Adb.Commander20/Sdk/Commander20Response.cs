/*
 * A generic wrapper that holds a body of any type T, and a separate record of three strings.
 */
namespace Adb.Commander20.Sdk
{
    public class Commander20Response<T>
    {
        public T Body { get; set; }
    }

    public class Resolution
    {
        public string resolution1 { get; set; }
        public string resolution2 { get; set; }
        public string resolution3 { get; set; }
    }
}
