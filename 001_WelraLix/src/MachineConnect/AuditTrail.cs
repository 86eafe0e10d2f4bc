/*
 * Plain data record for one audit entry; Audit.WriteAuditEntry fills in the message, UTC time,
 * type id, page link and asset id, then serializes it to JSON.
 */
using System;

namespace WelraLix.MachineConnect
{
    public class AuditTrail
    {
        public long AuditId { get; set; }

        public DateTime AuditDt { get; set; }

        public Guid UserId { get; set; }

        public string FullName { get; set; }

        public int AuditTypeID { get; set; }

        public string AuditType { get; set; }

        public string Message { get; set; }

        public string PageLink { get; set; }

        public int BillingAccountID { get; set; }

        public long? AssetID { get; set; }
    }
}
