/*
 * Runs contact searches for a searchable list, each one built from BaseQuery with the typed term
 * added.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Collections.Generic;
using Peltabex.Data.Stores;
using Peltabex.Data;

namespace Peltabex.UI
{
	public class ContactSearchDataSource : SearchableDataSource<Contact>
	{
		public ContactStore.ContactSearchQuery BaseQuery {
			get;
			set;
		} = new ContactStore.ContactSearchQuery ();

		protected override async Task<IEnumerable<Contact>> FetchResults (string term, CancellationToken cancellationToken)
		{
			// Terms is set on the object Clone returns, not on BaseQuery itself.
			var searchRequest = BaseQuery.Clone ();
			searchRequest.Terms = term;
			return await App.Data.Contacts.SearchContacts (searchRequest);
		}
	}
}
