/*
 * Pairs a text description with a set of images keyed by integer.
 */
using System.Collections.Generic;

namespace RALVAVIK.NSInfo
{
public class Image_detail
{
     public string           Desc        {set;get;}
     public Dictionary<int,string> Image_dict  {set;get;}
}
}
