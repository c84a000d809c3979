/*
 * Appends every frame in source to the end of target, in order. The frame objects are added by
 * reference and are not copied.
 */
using System.Collections.Generic;
namespace RALVAVIK.Lib.Tools {
    public class ListClsDataFrame {
        public static void Append(System.Collections.Generic.List<Lib.Comm.ClsDataFrame> target,
                                  System.Collections.Generic.List<Lib.Comm.ClsDataFrame> source) {
            foreach (Lib.Comm.ClsDataFrame x in source)
                target.Add(x);
        }
    }
}
