/*
 * Holds a support ticket: sender, device and app details, subject, message, log lines, status,
 * assignee and the answers that follow.
 */
using System;
using System.Collections.Generic;

namespace IxlevelShared
{
    public class bssSupport
    {
        public DateTime Created { get; set; }
        public DateTime Updated { get; set; }
        public long UserId { get; set; }
        public string DeviceInfo { get; set; }
        public string AppVersion { get; set; }
        public string Subject { get; set; }
        public string Message { get; set; }
        public string Name { get; set; }
        public string Email { get; set; }

        public long AssignedUserId { get; set; }

        /// <summary>
        /// Recomputed on every read; for example, UserId 25 with 4 log lines gives 100, and no log
        /// lines give 0.
        /// </summary>
        public long Pin { get => this.UserId * LogLines.Count; }

        public List<string> LogLines { get; set; } = new List<string>();

        public TicketStatus Status { get; set; } = TicketStatus.New;

        public List<bssSupportAnswer> Answers { get; set; } = new List<bssSupportAnswer>();

        /// <summary>
        /// Stamps Created and Updated with local time. It stores the caller's logLines list itself,
        /// so later changes to that list show here. AssignedUserId stays 0.
        /// </summary>
        public bssSupport(long userId, string deviceInfo, string appVersion, string subject, string message, string name, string email, List<string> logLines, TicketStatus status = TicketStatus.New)
        {
            this.Created = DateTime.Now;
            this.Updated = DateTime.Now;
            UserId = userId;
            DeviceInfo = deviceInfo;
            AppVersion = appVersion;
            Subject = subject;
            Message = message;
            Name = name;
            Email = email;
            LogLines = logLines;
            Status = status;
        }
    }
}
