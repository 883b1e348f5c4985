// Stand-in for the attribute of the LitJson build that the framework was written for; the NuGet
// LitJson has none. It marks a field that is rebuilt from the stored ones, so storing it too is harmless.
using System;

namespace LitJson
{
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public class JsonIgnoreAttribute : Attribute
    {
    }
}
