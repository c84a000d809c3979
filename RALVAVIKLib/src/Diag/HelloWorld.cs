/*
 * Has a single property, Xdiag, that returns a fixed greeting line ending in a newline.
 */
namespace RALVAVIK.Lib.Diag
{
    public class HelloWorld
    {
        public HelloWorld()
        {
        }
        public string Xdiag
        {
            get
            {
                return "hello, world 2\n";
            }
        }
    }
}
