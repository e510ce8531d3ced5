using System;
using System.Collections.Generic;
using Sage.PL.Common.Metadata.API.DTO;
using Sage.PL.Common.Metadata.API.Events;

namespace Sage.PL.FK.Api.Interfaces
{
	/// <summary>
	/// Elements of one FK dictionary that changed.
	/// </summary>
	public class FKDictionaryElementChangedEventArgs : EventArgs
	{
		public List<Identifier> IdsList { get; set; }
		public DataChangeType ChangeType { get; set; }
		public string DictionaryShortcut { get; set; }
	}
}
