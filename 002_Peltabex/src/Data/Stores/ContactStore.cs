/*
 * Wraps the contacts API: builds unsaved company and person contacts, fetches one contact or lists
 * of them (by company, tag or search), and creates or updates contacts through one save call. Each
 * save publishes a created or changed message carrying the server's returned contact. Custom field
 * configuration is loaded once and then served from memory under an async lock.
 */
using Peltabex.Api;
using Peltabex.Lib;
using Serilog;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Nito.AsyncEx;
using TinyMessenger;

namespace Peltabex.Data.Stores
{
  public class ContactCreatedMessage : GenericTinyMessage<Contact>
  {
    public ContactCreatedMessage(ContactStore sender, Contact contact) : base(sender, contact)
    {
    }
  }

  public class ContactChangedMessage : GenericTinyMessage<Contact>
  {
    public ContactChangedMessage(ContactStore sender, Contact contact) : base(sender, contact)
    {
    }
  }

  public class ContactStore : AbstractStore
  {
    /// <summary>
    /// Null until the first successful GetCustomFields call; only that method reads or writes it,
    /// under _customFieldCacheLock.
    /// </summary>
    private CustomFieldConfigList _customFieldCache;
    private readonly ITinyMessengerHub MessageHub;
    private AsyncLock _customFieldCacheLock = new AsyncLock();

    public ContactStore(ITinyMessengerHub messageHub)
    {
      MessageHub = messageHub;
    }

    /// <summary>
    /// Builds an unsaved company with no ID, so SaveContact will POST it; a null name becomes an
    /// empty display name.
    /// </summary>
    public Contact NewCompany(string name = null)
    {
      return new Contact(new ContactBuilder()
      {
        Type = ContactType.ContactTypeCompany,
        DisplayName = name ?? "",
        FieldSet = new FieldSet(),
        Expanded = true
      });
    }

    public Contact NewPerson(Contact company = null)
    {
      List<IField> fields = new List<IField>();
      // A person created under a company starts with a company field pointing at it; with no
      // company the field set is empty.
      if (company != null) fields.Add(new CompanyField() {Value = company});
      return new Contact(new ContactBuilder()
      {
        Type = ContactType.ContactTypePerson,
        DisplayName = "",
        FieldSet = new FieldSet(fields),
        Expanded = true,
      });
    }

    public async Task<Contact> GetContact(string id)
    {
      var uri = Client.BuildUri("contacts/" + id);
      return await Client.GetEntityAsync<Contact>(uri);
    }

    public async Task<ContactList> GetContactList(Contact contact = null)
    {
      var q = new QueryParams();
      // Only a company narrows the list; a person or null asks for contacts with no company
      // filter.
      if (contact != null && contact.Type == ContactType.ContactTypeCompany)
      {
        q["company_id"] = contact.ID;
      }
      
      var uri = Client.BuildUri("contacts", q);
      return await Client.GetEntityAsync<ContactList>(uri);
    }
    
    public class ContactsByTagQuery
    {
      public int Limit { get; set; }
      public Tag Tag { get; set; }
      public DateTime? UpdatedBeforeTimestamp { get; set; }
    }

    public async Task<ContactList> ContactsByTag(ContactsByTagQuery tagQuery)
    {
      // Tag must not be null, since its Name is read here; Limit is always sent, even when it is
      // 0.
      var q = new QueryParams {{"tag", tagQuery.Tag.Name}, {"limit", tagQuery.Limit.ToString()},};
      if (tagQuery.UpdatedBeforeTimestamp.HasValue)
      {
        q["before_timestamp"] = tagQuery.UpdatedBeforeTimestamp.Value.ToUnixTimestamp().ToString();
      }
      var uri = Client.BuildUri("tags/contacts", q);
      return await Client.GetEntityAsync<ContactList>(uri);
    }

    public class ContactSearchQuery
    {
      public enum TypeFilter
      {
        All,
        Companies
      }
      public TagList Tags { get; set; }
      public string Terms { get; set; }
      public TypeFilter Type { get; set; }

      /// <summary>
      /// A shallow copy: the new query shares the same TagList instance, so changing that list's
      /// tags changes both queries.
      /// </summary>
      public ContactSearchQuery Clone()
      {
        return new ContactSearchQuery()
        {
          Tags = Tags,
          Terms = Terms,
          Type = Type
        };
      }
    }

    public async Task<ContactList> SearchContacts(ContactSearchQuery query)
    {
      var q = new QueryParams { { "q", query.Terms } };
      if (query.Type == ContactSearchQuery.TypeFilter.Companies) q["type"] = "company";
      if (!query.Tags.IsNullOrEmpty()) q["tags"] = query.Tags.SerializeQuery();
      var uri = Client.BuildUri("contacts", q);
      return await Client.GetEntityAsync<ContactList>(uri);
    }

    public async Task<Contact> SaveContact(Contact contact)
    {
      if (string.IsNullOrEmpty(contact.ID))
      {
        // create
        contact = await Client.PostEntityAsync<Contact>(Client.BuildUri("contacts"), contact);
        MessageHub.Publish(new ContactCreatedMessage(this, contact));
      }
      else
      {
        // update
        contact = await Client.PutEntityAsync<Contact>(Client.BuildUri("contacts/" + contact.ID), contact);
        MessageHub.Publish(new ContactChangedMessage(this, contact));
      }
      return contact;
    }

    public async Task<CustomFieldConfigList> GetCustomFields()
    {
      try
      {
        // Holding the lock across the request makes callers that overlap the first load wait for
        // it, so only one request is made.
        using (await _customFieldCacheLock.LockAsync())
        {
          if (_customFieldCache == null)
          {
            var uri = Client.BuildUri("contacts/custom_fields");
            _customFieldCache = await Client.GetEntityAsync<CustomFieldConfigList>(uri);
          }
          return _customFieldCache;
        }
      }
      catch (ApiException e)
      {
        // A failed load leaves the cache null, so the next call tries again; the exception still
        // reaches the caller.
        Log.Logger.TraceException(e);
        throw;
      }
    }
  }
}
