// Stand-in for Java.Lang.Runtime: the number of processors the app sizes its image loader by.
namespace Java.Lang
{
    public class Runtime : Object
    {
        static readonly Runtime runtime = new Runtime();

        Runtime() { }

        public static Runtime GetRuntime() => runtime;

        public int AvailableProcessors() => global::System.Environment.ProcessorCount;
    }
}
