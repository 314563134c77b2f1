// Stand-in for EasyButtons (the real package is not on this machine): the [Button] attribute that puts a method on a
// button in the Unity inspector. There is no inspector here, so it only marks the method.
using System;

namespace EasyButtons
{
    [AttributeUsage(AttributeTargets.Method)]
    public sealed class ButtonAttribute : Attribute
    {
    }
}
