/*
 * Caches the answers of another mask-validation service per year and mask, so a repeated question
 * skips the inner call. Null or empty masks return false and are never cached. The dictionary is
 * emptied when the login service reports a logoff and loses one year's entries on a
 * chart-of-accounts base update; one lock guards every access to it, and Dispose detaches both
 * subscriptions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Sage.PL.FK.Api.Interfaces.Services;
using Sage.PL.Common.Metadata.API.Services;
using Sage.PL.App.Interfaces.BasUpdate;

namespace Sage.PL.FK.Api.ApplicationLayer.Services
{
	/// <summary>
	/// Buforująca nakładka na serwis sprawdzający, czy maska konta wskazuje jakiekolwiek konto w danym roku
	/// </summary>
	/// <remarks>
	/// - bufor jest czyszczony po wylogowaniu użytkownika oraz częściowo po zmianach w planie kont danego roku
	/// </remarks>
	public class AccountsMaskValidationServiceCache : IAccountsMaskValidationService, IDisposable
	{
		private readonly IAccountsMaskValidationService _validationService;
		private readonly ILoginService _loginService;
		private readonly BasUpdateHelper _basUpdateHelper;

		/// <summary>
		/// Keys have the form "{yearId}_{mask}", e.g. year 5 and mask "201*" give "5_201*"; values
		/// are the inner service's answers.
		/// </summary>
		private readonly Dictionary<string, bool> _existanceAnswers = new Dictionary<string, bool>();
		private readonly object _cacheLock = new object();
		private bool _disposed = false;

		public static string Plankont { get => "plankont"; }

		public AccountsMaskValidationServiceCache(IAccountsMaskValidationService validationService, ILoginService loginService, IBasUpdateSubscription basUpdateSubscription)
		{
			_validationService = validationService;
			_loginService = loginService;
			_basUpdateHelper = new BasUpdateHelper(basUpdateSubscription);
			SubscribeToEvents();
		}

		private void SubscribeToEvents()
		{
			_loginService.UserLoggedOff += OnUserLoggedOff;
			_basUpdateHelper.Subscribe(OnBasUpdate, Plankont);
		}

		private void OnUserLoggedOff(object sender, EventArgs e) {
			lock (_cacheLock)
			{
				_existanceAnswers.Clear();
			}
		}

		private void OnBasUpdate(BasUpdateInfoEx infoEx)
		{
			// Inserts, updates and deletes in the chart-of-accounts table invalidate; unknown
			// operations leave cached answers in place.
			if (infoEx.TableName != Plankont || infoEx.Operation == OperationType.Unknown)
			{
				return;
			}
			lock (_cacheLock) {
				// Matches the "{yearId}_" prefix, so year 5 drops "5_..." keys but not "15_..."
				// ones; keys are copied to a list first because a dictionary cannot be modified
				// while its Keys are being enumerated.
				var keysToRemove = _existanceAnswers.Keys.Where(key => key.StartsWith(string.Format("{0}_", infoEx.YearId))).ToList();

				foreach (var key in keysToRemove)
				{
					_existanceAnswers.Remove(key);
				}
			}
		}

		public bool CheckIfMaskTargetsAnyAccountInSpecificYear(int yearId, string accountMask)
		{
			if (string.IsNullOrEmpty(accountMask))
			{
				return false;
			}

			string cacheKey = string.Format("{0}_{1}", yearId, accountMask);
			lock (_cacheLock)
			{
				if (_existanceAnswers.ContainsKey(cacheKey))
				{
					return _existanceAnswers[cacheKey];
				}
			}

			// Runs outside the lock, so two threads missing the same key may both call the inner
			// service; the second store is then skipped by the ContainsKey check.
			var result = _validationService.CheckIfMaskTargetsAnyAccountInSpecificYear(yearId, accountMask);

			lock (_cacheLock)
			{
				if (!_existanceAnswers.ContainsKey(cacheKey))
				{
					_existanceAnswers.Add(cacheKey, result);
				}
			}

			return result;
		}

		protected virtual void Dispose(bool disposing)
		{
			if (!_disposed)
			{
				if (disposing)
				{
					_loginService.UserLoggedOff -= OnUserLoggedOff;
					_basUpdateHelper.Dispose();
				}
				_disposed = true;
			}
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}
	}
}
