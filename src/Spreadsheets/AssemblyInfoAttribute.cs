/*
 * Marker attribute whose constructor ignores the string argument it receives.
 */
using System;

namespace Spreadsheets
{
  internal class AssemblyInfoAttribute : Attribute
{
    public AssemblyInfoAttribute(string str) : base() { }
}
}
