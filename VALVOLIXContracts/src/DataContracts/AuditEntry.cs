/*
 * Plain property holder for one audit record: action, argument, object, user, date, organization
 * and a boolean result.
 */
using System;

namespace VALVOLIX.Contracts.DataContracts
{
	public class AuditEntry
	{
		public string Action { get; set; }

		public string Argument { get; set; }

		public DateTime Date { get; set; }


		public int Id { get; set; }


		public string Object { get; set; }


		public Guid OrganizationId { get; set; }


		public string OrganizationName { get; set; }

		public bool Result { get; set; }


		public string User { get; set; }
	}
}
