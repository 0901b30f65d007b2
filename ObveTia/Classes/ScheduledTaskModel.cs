/*
 * Describes one scheduled task with its dates and times, linked person and correspondence,
 * reminder and repeat settings, and completion note. Most DateTime fields come paired with a
 * string field; the constructor leaves every string empty except the status text, and takes all
 * default dates from a single reading of the clock. GetTaskStatus turns the status text into an
 * EnumScheduledTaskStatus, and TaskOverdue compares the due date with the current time.
 */
using System;
using System.Collections.Generic;

namespace ObveTia.Classes
{
    public class ScheduledTaskModel
    {
        public int ID { get; set; }
        public string Description { get; set; }
        public DateTime RemindDate { get; set; } //This represents the date only
        public string RemindDateString { get; set; } //This represents the date only
        public bool TaskStarted { get; set; }
        public string Cell { get; set; }
        public string ContactPersonDesc { get; set; }
        public string PersonDesc { get; set; }
        public string Telephone { get; set; }
        public int ZalvoviaUserID { get; set; }
        public int CorrespondenceID { get; set; }
        public DateTime TimeStart { get; set; }
        public string TimeStartString { get; set; }
        public DateTime TimeEnd { get; set; }
        public string TimeEndString { get; set; }
        public string Originated { get; set; }
        public string WorkDoneBy { get; set; }
        public string CompletedNoteFileName { get; set; }
        public string RequestedBy { get; set; }
        public bool LinkedToProspect { get; set; }

        public string Subject { get; set; }
        public string StatusTextValue { get; set; }
        public string BeforeOption { get; set; }
        public int BeforeQty { get; set; }
        public string RepeatOption { get; set; }
        public int RepeatQty { get; set; }
        public bool CompletedNoteInFile { get; set; }
        public string CompletedNote { get; set; }
        public DateTime TaskDueDate { get; set; } //This represents the date and time
        public string TaskDueDateString { get; set; } //This represents the date and time
        public DateTime TaskDateStarted { get; set; } //This represents the date and time
        public string TaskDateStartedString { get; set; } //This represents the date and time
        public DateTime TaskDateCompleted { get; set; } //This represents the date and time
        public string TaskDateCompletedString { get; set; } //This represents the date and time
        public DateTime CreatedTimeStamp { get; set; }
        public string CreatedTimeStampString { get; set; }
        public DateTime UpdatedTimeStamp { get; set; }
        public bool Pinned { get; set; }
        public List<ZalvoviaUserModel> ZalvoviaUsers { get; set; }
        public CorrespondenceModel LinkedCorrespondenceInstance { get; set; }
        public ResponseStatus Response { get; set; }


        public ScheduledTaskModel()
        {
            // Reading the clock once means every default date and time below comes from the same
            // instant, rather than from separate readings a few ticks apart.
            DateTime currentDateTime = DateTime.Now;

            ID = 0;
            Description = "";
            RemindDate = currentDateTime.Date;
            RemindDateString = "";
            TaskStarted = false;
            Cell = "";
            ContactPersonDesc = "";
            PersonDesc = "";
            Telephone = "";
            ZalvoviaUserID = 0;
            CorrespondenceID = 0;
            // The date part here is fixed, and only the hour, minute and second come from the
            // current time, so milliseconds are dropped and only the time of day varies between
            // instances.
            TimeStart = new DateTime(1899, 12, 30, currentDateTime.Hour, currentDateTime.Minute, currentDateTime.Second);
            TimeStartString = "";
            TimeEnd = new DateTime(1899, 12, 30, currentDateTime.Hour, currentDateTime.Minute, currentDateTime.Second);
            TimeEndString = "";
            Originated = "";
            WorkDoneBy = "";
            CompletedNoteFileName = "";
            RequestedBy = "";
            LinkedToProspect = false;
            Subject = "";
            // A new task starts with the text Scheduled, which GetTaskStatus maps to the Scheduled
            // status.
            StatusTextValue = "Scheduled";
            BeforeOption = "";
            BeforeQty = 0;
            RepeatOption = "";
            RepeatQty = 0;
            CompletedNoteInFile = false;
            CompletedNote = "";
            // The due date and the started and completed dates default to midnight at the start of
            // today, with no time part.
            TaskDueDate = currentDateTime.Date;
            TaskDueDateString = "";
            TaskDateStarted = currentDateTime.Date;
            TaskDateStartedString = "";
            TaskDateCompleted = currentDateTime.Date;
            TaskDateCompletedString = "";
            CreatedTimeStamp = currentDateTime;
            CreatedTimeStampString = "";
            UpdatedTimeStamp = currentDateTime;
            Pinned = false;
            // The user list and the linked correspondence start null, not empty.
            ZalvoviaUsers = null;
            LinkedCorrespondenceInstance = null;
            Response = null;
        }

        /// <summary>
        /// Matching is exact and case-sensitive: only In Progress and Completed change the result,
        /// and any other non-empty text, including Scheduled, gives Scheduled. An empty text gives
        /// Completed when TaskStarted is false and Scheduled when it is true. StatusTextValue must
        /// not be null, since its Length is read first.
        /// </summary>
        public EnumScheduledTaskStatus GetTaskStatus()
        {
            EnumScheduledTaskStatus taskStatus = EnumScheduledTaskStatus.Scheduled;
            if (StatusTextValue.Length > 0)
            {
                switch (StatusTextValue)
                {
                    case "In Progress":
                        taskStatus = EnumScheduledTaskStatus.InProgress;
                        break;
                    case "Completed":
                        taskStatus = EnumScheduledTaskStatus.Completed;
                        break;
                }
            }
            else
            {
                if (TaskStarted == false)
                {
                    taskStatus = EnumScheduledTaskStatus.Completed;
                }
            }
            return taskStatus;
        }

        /// <summary>
        /// Compares the local current time with the full due date and time. With the constructor's
        /// default due date of today's midnight, a newly built task reports overdue as soon as any
        /// time has passed since midnight.
        /// </summary>
        public bool TaskOverdue()
        {
            //returns true if task in Overdue
            return DateTime.Now > TaskDueDate;
        }

    }
}
