/*
 * Holds a configuration name, which defaults to "config" unless set.
 */
namespace RALVAVIK.NSConfig
{
public class Cls_MConfig
{
public string ConfigName  { get; set; } = "config";
}
}
