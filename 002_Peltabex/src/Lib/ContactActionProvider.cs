using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Peltabex.Data;
using Task = System.Threading.Tasks.Task;

namespace Peltabex.Lib
{
  /// <summary>
  /// Something the device can do with a contact field (call, mail, open a map...).
  /// </summary>
  public class ContactAction
  {
    private readonly Func<IField, Task> _perform;
    private readonly Func<IField, bool> _canPerform;

    public string Name { get; }
    public bool RequireConfirmation { get; set; }

    public ContactAction(string name, Func<IField, Task> perform, Func<IField, bool> canPerform)
    {
      Name = name;
      _perform = perform;
      _canPerform = canPerform;
    }

    public bool CanPerform(IField field) => _canPerform(field);

    public Task PerformAsync(IField field) => _perform(field);
  }

  /// <summary>
  /// The platform registers its actions per field type; the UI asks which apply to a field.
  /// </summary>
  public abstract class ContactActionProvider
  {
    private readonly List<ContactAction> _actions = new List<ContactAction>();
    private bool _initialized;

    /// <summary>
    /// Registers the actions; later calls do nothing.
    /// </summary>
    public void Init()
    {
      if (_initialized) return;
      _initialized = true;
      RegisterActions();
    }

    protected abstract void RegisterActions();

    protected void RegisterAction<TField>(string name, Func<TField, Task> perform, Func<TField, bool> canPerform = null) where TField : IField
    {
      _actions.Add(new ContactAction(name, f => perform((TField)f), f => f is TField t && (canPerform == null || canPerform(t))));
    }

    public IList<ContactAction> ActionsForField(IField field)
      => _actions.Where(a => a.CanPerform(field)).ToList();
  }
}
