/*
 * Formats a Stateless transition as one readable line, and defines a TinyMessenger message that
 * carries the source and target states of a state change.
 */
using Stateless;
using System;

namespace Peltabex.Lib
{
    public static class StatelessExtensions
  {
    [Obsolete(message:"Use Serilog's serialization instead eg {@TransitionMessage}")]
    public static String Description<TState, TTrigger>(this StateMachine<TState, TTrigger>.Transition transition)
    {
      // A Start trigger moving Idle to Running gives "Transition via Start Idle=>Running,
      // IsReentry:False".
      return $"Transition via {transition.Trigger} "
        + $"{transition.Source}=>{transition.Destination}, "
        + $"IsReentry:{transition.IsReentry}";
    }
  }

  /// <summary>
  /// True overloading requires a wrapper message type
  /// due to compile time vs. dynamic runtime types
  /// </summary>
  public class StateTransitionMessage<T> : TinyMessenger.TinyMessageBase
  {

    public T FromState { get; private set; }
    public T ToState { get; private set; }
    /// <summary>
    /// Keeps both states so subscribers can see where the machine came from as well as where it
    /// went.
    /// </summary>
    public StateTransitionMessage(object sender, T fromState, T toState) : base(sender)
    {
      FromState = fromState;
      ToState = toState;
    }

  }
}
