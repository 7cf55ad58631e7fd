/*
 * Defines exceptions that carry the ActivityReport they concern, so a handler can read the failed
 * report back from the ActivityReport property. ActivityReportException stores the report and
 * forwards any message, inner exception or serialization data to Exception. The two subclasses add
 * no state and pass their arguments down. ActivityReportManager logs a
 * PoorlyStructuredActivityReportException for reports with missing names, and it throws
 * ActivityReportNotSentException in its send loop when the service returns false.
 */
using System;
using System.Runtime.Serialization;
using VALROVIA.Backend.UserBackend;

namespace TalreLin.School.Reports
{
    public class ActivityReportException : Exception 
    {
        /// <summary>
        /// Set once by each constructor. It stays null if a caller passes null, because no
        /// constructor checks it.
        /// </summary>
        public ActivityReport ActivityReport { get; }

        public ActivityReportException(ActivityReport report)
        {
            ActivityReport = report;
        }

        public ActivityReportException(ActivityReport report, string message) : base(message)
        {
            ActivityReport = report;
        }

        public ActivityReportException(ActivityReport report, string message, Exception inner) : base(message, inner)
        {
            ActivityReport = report;
        }
        
        protected ActivityReportException(ActivityReport report, SerializationInfo info, StreamingContext context) : base(info, context)
        {
            ActivityReport = report;
        }
    }

    [Serializable]
    public class ActivityReportNotSentException : ActivityReportException
    {
        public ActivityReportNotSentException(ActivityReport report) : base(report) { }

        public ActivityReportNotSentException(ActivityReport report, string message) : base(report, message) { }
        
        public ActivityReportNotSentException(ActivityReport report, string message, Exception inner) : base(report, message, inner) { }
        
        protected ActivityReportNotSentException(ActivityReport report, SerializationInfo info, StreamingContext context) : base(report, info, context) { }
    }
    
    [Serializable]
    public class PoorlyStructuredActivityReportException : ActivityReportException
    {
        /// <summary>
        /// Builds the message from the three name fields. A null or empty name concatenates as
        /// nothing, so a null configuration name gives "Poorly structured report: Math, , Intro".
        /// The report must be non-null because its fields are read here.
        /// </summary>
        public PoorlyStructuredActivityReportException(ActivityReport report) 
            : base(report, "Poorly structured report: " + report.activity + ", " + report.activityConfigurationName + ", " + report.sessionName) { }

        public PoorlyStructuredActivityReportException(ActivityReport report, string message) : base(report, message) { }
        
        public PoorlyStructuredActivityReportException(ActivityReport report, string message, Exception inner) : base(report, message, inner) { }
        
        protected PoorlyStructuredActivityReportException(ActivityReport report, SerializationInfo info, StreamingContext context) 
            : base(report, info, context) { }
    }
}
