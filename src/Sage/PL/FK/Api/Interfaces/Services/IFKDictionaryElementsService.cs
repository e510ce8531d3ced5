/*
 * Serves FK dictionary elements to the metadata layer by dictionary shortcut: one element by id or
 * by title, or all of a dictionary's elements.
 */
using System;
using System.Collections.Generic;
using Sage.PL.Common.Metadata.API.DTO;

namespace Sage.PL.FK.Api.Interfaces.Services
{
	/// <summary>
	/// The FK lookup dictionaries served to the metadata layer.
	/// </summary>
	public interface IFKDictionaryElementsService
	{
		/// <summary>
		/// The args carry the dictionary shortcut, the change type and the list of changed ids.
		/// </summary>
		event EventHandler<FKDictionaryElementChangedEventArgs> ElementChanged;
		DictionaryElement GetElement(string dictionaryShortcut, int elementId);
		DictionaryElement GetElement(string dictionaryShortcut, string elementTitle);
		IEnumerable<DictionaryElement> GetElements(string dictionaryShortcut);
		/// <summary>
		/// Tells whether a shortcut names a dictionary this service handles.
		/// </summary>
		bool IsDictionaryServiced(string dictShortcut);
	}
}
