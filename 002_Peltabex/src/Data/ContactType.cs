/*
 * Whether a contact is a person or a company.
 */
namespace Peltabex.Data
{
	public enum ContactType
	{
		ContactTypePerson,
		ContactTypeCompany
	}
}
