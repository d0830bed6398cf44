/*
 * Generic event handler delegate receiving GenericEventArgs parameterised by T.
 */
namespace Peltabex.Lib
{
    public delegate void GenericEventHandler<T>(object sender, GenericEventArgs<T> args);
}
