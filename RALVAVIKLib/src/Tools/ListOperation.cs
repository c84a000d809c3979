using System.Collections.Generic;

namespace RALVAVIK.Lib.Tools
{
    public class ListOperation
    {
        /// <summary>
        /// Append the source to the end of the target.
        /// Some languages overload operators and will allow list = list + list, so as to not need a function.
        /// But C# doesn't allow for list = list + list. 
        /// </summary>
        public static void Append(List <object>target, List<object>source) 
        {
            // Passing the same list as target and source throws InvalidOperationException, because
            // the loop would add to the list it is enumerating.
            foreach (object i in source)
            {
                // Items are added in source order; nothing is copied, so both lists share the same
                // object references.
                target.Add(i);
            }

        }
    }

   
}
