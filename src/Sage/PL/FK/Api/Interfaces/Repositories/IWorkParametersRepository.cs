/*
 * Raises WorkParametersChanged, whose event args carry the name of the changed work parameter.
 */
using System;

namespace Sage.PL.FK.Api.Interfaces.Repositories
{
	public interface IWorkParametersRepository
	{
		event EventHandler<WorkParametersChangedEventArgs> WorkParametersChanged;
	}

	public class WorkParametersChangedEventArgs : EventArgs
	{
		public string ParameterName { get; set; }
	}
}
