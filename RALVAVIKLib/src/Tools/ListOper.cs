/*
 * Appends every item in source to the end of target, in order.
 */
using System;
using System.Collections.Generic;

namespace RALVAVIK.Lib.Tools {
    public class ListOper {
        public static void Append(List<Object> target, List<Object> source) {
            foreach (Object x in source)
                target.Add(x);
        }
    }
}
