/*
 * Event data carrying one value of any type, set once at construction.
 */
using System;

namespace Peltabex.Lib
{
  public class GenericEventArgs<T> : EventArgs
  {
    public T Value { get; }

    public GenericEventArgs(T value) { Value = value; }
  }
}
