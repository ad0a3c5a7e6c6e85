/*
 * Holds a money account stored as JSON under the short keys t, b and o. JSON properties with other
 * names are kept in Extra, so they survive a round trip.
 */
using Pelnevik.Cross.UI;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using System.Linq;

namespace Crypta.Cross
{
	internal class MoneyAccount : GViewModel
	{
		string _title = "";
		decimal _balance;

		[JsonProperty(PropertyName = "t")]
		public string Title
		{
			get { return _title; }
			set { Set(ref _title, value, nameof(Title)); }
		}

		[JsonProperty(PropertyName = "b")]
		public decimal Balance
		{
			get { return _balance; }
			set { Set(ref _balance, value, nameof(Balance)); }
		}

		[JsonProperty(PropertyName = "o")]
		public GObservableCollection<MoneyOperation> Operations = new GObservableCollection<MoneyOperation>();

		[JsonExtensionData]
		public IDictionary<string, JToken> Extra;

		/// <summary>
		/// Copies the title, the balance and a deep clone of Extra, but not Operations.
		/// </summary>
		public void CopyTo(MoneyAccount target)
		{
			target.Title = Title;
			target.Balance = Balance;
			target.Extra = Extra?.ToDictionary(x => x.Key, x => x.Value.DeepClone());
		}
	}
}
