/*
 * Models text as an ordered list of spans. Each span has text, bold and muted flags, and an
 * optional linked object that makes it a link. The span list rejects null entries, and every
 * change to it raises PropertyChanged for Spans. A plain string converts implicitly into a
 * one-span value, and casting back to string joins the span texts without their formatting.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;

namespace Peltabex.UI
{
	public class StructuredText : INotifyPropertyChanged
	{
		private class SpanCollection : System.Collections.ObjectModel.ObservableCollection<StructuredTextSpan>
		{
			/// <summary>
			/// Both overrides are needed: ObservableCollection sends Add and Insert through
			/// InsertItem and indexer assignment through SetItem.
			/// </summary>
			protected override void InsertItem(int index, StructuredTextSpan item)
			{
				if (item == null)
					throw new ArgumentNullException(nameof(item));
				base.InsertItem(index, item);
			}

			protected override void SetItem(int index, StructuredTextSpan item)
			{
				if (item == null)
					throw new ArgumentNullException(nameof(item));
				base.SetItem(index, item);
			}
		}

		private readonly SpanCollection _spans = new SpanCollection();

		public StructuredText()
		{
			_spans.CollectionChanged += OnCollectionChanged;
		}

		public IList<StructuredTextSpan> Spans => _spans;

		public event PropertyChangedEventHandler PropertyChanged;



		public static explicit operator string(StructuredText formatted) => formatted.ToString();
		public static implicit operator StructuredText(string text)
		{
			var st = new StructuredText();
			st.Spans.Add(new StructuredTextSpan { Text = text });

			return st;
		}

		public override string ToString()
		{
			// A span with null Text adds nothing, because string.Concat treats null as empty.
			return string.Concat(Spans.Select(span => span.Text));
		}

		private void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			OnPropertyChanged(nameof(Spans));
		}

		private void OnItemPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			OnPropertyChanged(nameof(Spans));
		}

		private void OnPropertyChanged([CallerMemberName] string propertyName = null)
		{
			PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
		}
	}

	public class StructuredTextSpan
	{
		public String Text { get; set; }

		public Boolean IsBold { get; set; }

		public Boolean IsMuted { get; set; }

		public Object LinkedObject { get; set; }
		public bool IsLink => LinkedObject != null;
	}
}
