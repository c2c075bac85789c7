/*
 * Derives license status values from a LicenseInformation. GetValidationStates maps the license
 * State to a base flag and then adds the Expired, AgentsExceeded and OrganizationExpired flags as
 * their conditions hold. ToIdsMcLicenseStateResponse copies the license fields into a
 * LicenseStateResponse, formatting dates with ToMcString. For an invalid license it also collects
 * error flags for each detected reason.
 */
using VALVOLIX.Contracts.DataContracts.IdsMc;
using VALVOLIX.Contracts.DataContracts.Licensing;
using VALVOLIX.Contracts.Enums;
using System;

namespace VALVOLIX.Contracts.Extensions
{
	/// <summary>
	/// Extension for <see cref="LicenseInformation"/> class.
	/// </summary>
	public static class LicenseInformationExtenstions
	{
		/// <summary>
		/// Gets the license state.
		/// </summary>
		public static ValidationLicenseStates GetValidationStates(this LicenseInformation licenseInfo)
		{
			// MinValue is not null, and its date is never later than any ExpiredDate, so this
			// overload never sets OrganizationExpired.
			return licenseInfo.GetValidationStates(DateTime.MinValue);
		}

		/// <summary>
		/// Gets the license state.
		/// </summary>
		public static ValidationLicenseStates GetValidationStates(this LicenseInformation licenseInfo, DateTime? organizationsMaxDate)
		{
			ValidationLicenseStates licenseState;
			switch (licenseInfo.State)
			{
				case LicenseState.Activated:
				licenseState = ValidationLicenseStates.Activated;
				break;

				case LicenseState.NotActivated:
				// A license that is not activated still reports ActivationFreePeriod while its activation-free
				// period lasts.
				licenseState = licenseInfo.IsStillActivationFreePeriod()
					? ValidationLicenseStates.ActivationFreePeriod
					: ValidationLicenseStates.NotActivated;
				break;

				case LicenseState.None:
				licenseState = ValidationLicenseStates.Undefined;
				break;

				// Any State other than the three handled values yields Invalid.
				default:
				licenseState = ValidationLicenseStates.Invalid;
				break;
			}

			// The checks below OR extra flags onto the base state, so one result can carry
			// several, for example Activated with Expired and AgentsExceeded.
			if (licenseInfo.IsExpired)
			{
				licenseState |= ValidationLicenseStates.Expired;
			}

			// The comparison is strict: 10 used of 10 sets no flag, while 11 of 10 does.
			if (licenseInfo.UsedAgentCount > licenseInfo.MaxAgentCount)
			{
				licenseState |= ValidationLicenseStates.AgentsExceeded;
			}
			
			// Applies only when ExpiredDate is set. A null organizationsMaxDate always sets the
			// flag; otherwise it is set only when the organizations' latest date falls on a later
			// calendar day than the license expiry, because time of day is dropped.
			if ((licenseInfo.ExpiredDate != null) && 
				((organizationsMaxDate == null) || (organizationsMaxDate.Value.Date > licenseInfo.ExpiredDate.Value.Date)))
			{
				licenseState |= ValidationLicenseStates.OrganizationExpired;
			}

			return licenseState;
		}

		/// <summary>
		/// Converts license information to IDS-MC license state response.
		/// </summary>
		public static LicenseStateResponse ToIdsMcLicenseStateResponse(this LicenseInformation licenseInfo)
		{
			// ExpiredDate goes through ToNullableMcString, so a missing or MinValue expiry is sent
			// as null, while the other dates are always formatted.
			var response = new LicenseStateResponse
			{
				State = licenseInfo.State,
				Id = licenseInfo.Id,
				ExpiredDate = licenseInfo.ExpiredDate.HasValue ? licenseInfo.ExpiredDate.Value.ToNullableMcString() : null,
				MaxAgentCount = licenseInfo.MaxAgentCount,
				MaxServerVersion = licenseInfo.MaxVersion,
				ServerVersion = licenseInfo.CurrentServerVersion,
				SerialNumber = licenseInfo.SerialNumber,
				StartDate = licenseInfo.CreationDate.ToMcString(),
				DemoExpiredDate = licenseInfo.ActivationFreeExpiredDate.ToMcString(),
				UpdateRulesExpiredDate = licenseInfo.UpdateRulesExpiredDate.ToMcString(),
				Owner = licenseInfo.Owner,
				Issuer = licenseInfo.Issuer,
				RulesLastUpdateDate = licenseInfo.RulesLastUpdated.ToMcString()
			};

			// Stays None for a valid license, even if some of the checks below would be true.
			var errors = LicenseValidationErrors.None;
			if (licenseInfo.IsValid == false)
			{
				// If invalid, need to check reasons and update validation errors
				if (licenseInfo.IsComputerCodeChanged)
				{
					errors |= LicenseValidationErrors.ComputerCodeChangedError;
				}
				if (licenseInfo.IsProductVersionInvalid)
				{
					errors |= LicenseValidationErrors.VersionInvalidError;
				}
				if (licenseInfo.IsExpired)
				{
					errors |= LicenseValidationErrors.ExpiredError; 
				}
				// DateTime.Today is midnight, so a CreationDate later today also sets
				// NotStartedError.
				if (DateTime.Today < licenseInfo.CreationDate)
				{
					errors |= LicenseValidationErrors.NotStartedError;
				}

				// If nothing - set unknown error
				if (errors == LicenseValidationErrors.None)
				{
					errors = LicenseValidationErrors.UnknownError;
				}
			}

			response.ValidationErrors = errors;
			return response;
		}
	}
}
