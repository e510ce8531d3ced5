using Sage.PL.Common.Metadata.API.DTO;
using System;
using System.Collections.Generic;

namespace Sage.PL.FK.Api.ApplicationLayer.Services
{
  /// <summary>
  /// Parameters for JPK_KR_PD settings update operations
  /// </summary>
  public class JpkKrPdSettingsOperationParameters
  {
    private readonly ExecuteOperationArgs _operationArgs;
    private const string userChange = "userChange";
    private const string systemChange = "systemChange";

    public JpkKrPdSettingsOperationParameters(ExecuteOperationArgs operationArgs)
    {
      // Wraps the arguments of an executing operation and reads the keys written by
      // CreateReadParameters and CreateUpdateParameters.
      _operationArgs = operationArgs ?? throw new ArgumentNullException(nameof(operationArgs));
    }

    /// <summary>
    /// Gets the module code from the operation arguments.
    /// </summary>
    public string ModuleCode => _operationArgs.GetParam("ModuleCode", (string)null);

    /// <summary>
    /// Gets the year id from the operation arguments.
    /// </summary>
    public int YearId => _operationArgs.GetParam("Id", (int)0);

    /// <summary>
    /// Gets whether this is a user change operation.
    /// </summary>
    public bool IsUserChange
    {
      get
      {
        // Missing or empty tags count as a user change, so only a systemChange tag, or any other
        // value, marks a system change.
        string tags = _operationArgs.GetParam<string>("CommandOperationTags", (string)null);
        // The tag is compared without regard to case, so "UserChange" also counts.
        return string.IsNullOrEmpty(tags) || string.Equals(tags, userChange, StringComparison.OrdinalIgnoreCase);
      }
    }

    /// <summary>
    /// Key name of YearSettings dictionary item.
    /// </summary>
    public string YearSettingsKey => $"{nameof(YearId)}:{YearId}";


    /// <summary>
    /// Operation name.
    /// </summary>
    public string OperationName => _operationArgs.OperationName;

    /// <summary>
    /// Gets or sets the data for the operation.
    /// </summary>
    public object Data
    {
      get => _operationArgs.Data;
      set => _operationArgs.Data = value;
    }

    public ExecuteOperationArgs OriginalArgs => _operationArgs;

    /// <summary>
    /// Creates parameters for update operation.
    /// </summary>
    public static Dictionary<string, object> CreateUpdateParameters(int yearId, bool isUserChange)
    {
      // Keys must match the ones read by ModuleCode, YearId and IsUserChange; renaming one breaks
      // that side silently.
      return new Dictionary<string, object>
      {
        { "ModuleCode", "FKF" },
        { "Id", yearId},
        { "CommandOperationTags", isUserChange ? userChange : systemChange },
      };
    }

    /// <summary>
    /// Creates parameters for read operation.
    /// </summary>
    public static Dictionary<string, object> CreateReadParameters(int yearId)
    {
      return new Dictionary<string, object>
      {
        { "ModuleCode", "FKF" },
        { "Id", yearId},
      };
    }
  }
}
