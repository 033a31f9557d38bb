/*
 * Declares a marker attribute that can be applied only to classes, at most once each.
 */
using System;

namespace CalvaTro 
{
    [AttributeUsage(System.AttributeTargets.Class, AllowMultiple = false)]
    public class PageAttribute : Attribute
    {
    }
}
