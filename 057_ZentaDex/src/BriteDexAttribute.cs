/*
 * Memberless marker attribute, allowed once per class and not inherited by subclasses.
 */
using System;

namespace ZentaDex;

[AttributeUsage(AttributeTargets.Class, Inherited = false, AllowMultiple = false)]
public class BriteDexAttribute : Attribute
{
}
