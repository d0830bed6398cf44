/*
 * Date and time picker shown over a page, exposing the picked DateTime.
 */
using System;
using System.Threading.Tasks;

using Xamarin.Forms;

namespace Peltabex.UI
{
	public interface IDateTimePopup
	{
		Task<bool> Pick (Page page, DateTime datetime);
		DateTime DateTime { get; }
	}
}
