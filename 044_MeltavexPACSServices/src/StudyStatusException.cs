/*
 * Defines an exception that rejects a study status change. It records the status the server holds,
 * the acting user's ID and the transition that was tried, and its subclasses differ only in their
 * constant message. Serialization runs in matched pairs: GetObjectData writes the three values
 * under set keys after the base data. The protected constructor reads the same keys back after the
 * base constructor restores the message. Each subclass forwards its serialization constructor to
 * the base, so all three values survive for every subclass without extra code.
 */
using System;
using System.Runtime.Serialization;

namespace Meltavex.PACS.Services
{
    /// <summary>
    /// This exception is thrown when an attempt to change the status of a study that can't, ever or right now, be changed.
    /// For example, this exception is thrown if a non-technician tries to edit a study.
    /// </summary>
    [Serializable]
    public class StudyStatusUpdateRejectedException : ApplicationException, ISerializable
    {
        /// <summary>
        /// What is the study's status as known by the server.
        /// </summary>
        public StudyStatus CurrentStatus;

        /// <summary>
        /// Which user is accessing the Processing-Check In-Check Out study status.
        /// </summary>
        public int CurrentUserID;

        /// <summary>
        /// Which status transitions was attempted to be done.
        /// </summary>
        public StudyStatusTransition AttemptedOperation;

        /// <summary>
        /// Keys read here must match those written in GetObjectData exactly; a renamed or missing
        /// key makes GetValue or GetInt32 throw SerializationException.
        /// </summary>
        protected StudyStatusUpdateRejectedException(SerializationInfo info, StreamingContext context)
            : base(info, context)
            
        {
            CurrentStatus = (StudyStatus) info.GetValue("CurrentStatus", typeof (StudyStatus));
            CurrentUserID = info.GetInt32("CurrentUserID");
            // AttemptedOperation is written as its enum value, read back as a 32-bit integer, then
            // cast to StudyStatusTransition.
            AttemptedOperation = (StudyStatusTransition) info.GetInt32("AttemptedOperation");
        }

        /// <summary>
        /// This explicit implementation is reached through the ISerializable interface, the route
        /// serialization formatters take. Base data is written first so the message and other
        /// exception state are kept.
        /// </summary>
        void ISerializable.GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);

            info.AddValue("CurrentStatus", CurrentStatus);
            info.AddValue("CurrentUserID", CurrentUserID);
            info.AddValue("AttemptedOperation", AttemptedOperation);
        }

        /// <summary>
        /// Stores the three values as given, and msg becomes the exception Message.
        /// </summary>
        public StudyStatusUpdateRejectedException(string msg, StudyStatus status, int currentUser, StudyStatusTransition attemptedOperation)
            : base(msg)
        {
            CurrentStatus = status;
            CurrentUserID = currentUser;
            AttemptedOperation = attemptedOperation;
        }
    }

    [Serializable]
    public class StudyStatusAlreadyVerifiedException : StudyStatusUpdateRejectedException
    {
        /// <summary>
        /// Forwards to the base serialization constructor, which restores the three fields; this
        /// subclass adds no state.
        /// </summary>
        protected StudyStatusAlreadyVerifiedException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }

        /// <summary>
        /// Each subclass constructor supplies its own constant message, here "The study is already
        /// verified.", and passes status, user and attempted transition through unchanged.
        /// </summary>
        public StudyStatusAlreadyVerifiedException(StudyStatus status, int currentUser, StudyStatusTransition attemptedOperation)
            : base("The study is already verified.", status, currentUser, attemptedOperation)
            
        {
        }
    }

    [Serializable]
    public class StudyStatusAlreadyReviewedException : StudyStatusUpdateRejectedException
    {
        protected StudyStatusAlreadyReviewedException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }

        public StudyStatusAlreadyReviewedException(StudyStatus status, int currentUser, StudyStatusTransition attemptedOperation)
            : base("The study has already been reviewed.", status, currentUser, attemptedOperation)
            
        {
        }
    }

    [Serializable]
    public class StudyStatusLockedForEditException : StudyStatusUpdateRejectedException
    {
        protected StudyStatusLockedForEditException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }

        public StudyStatusLockedForEditException(StudyStatus status, int currentUser, StudyStatusTransition attemptedOperation)
            : base("The study has been locked for editing.", status, currentUser, attemptedOperation)
            
        {
        }
    }

    [Serializable]
    public class StudyStatusNotLockedForEditException : StudyStatusUpdateRejectedException
    {
        protected StudyStatusNotLockedForEditException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }

        public StudyStatusNotLockedForEditException(StudyStatus status, int currentUser, StudyStatusTransition attemptedOperation)
            : base("The study has NOT been locked for editing.", status, currentUser, attemptedOperation)
            
        {
        }
    }

    [Serializable]
    public class StudyStatusAlreadyCheckedOutException : StudyStatusUpdateRejectedException
    {
        protected StudyStatusAlreadyCheckedOutException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }

        /// <summary>
        /// The message text names another user; CurrentUserID holds whatever user ID the caller
        /// passed.
        /// </summary>
        public StudyStatusAlreadyCheckedOutException(StudyStatus status, int currentUser, StudyStatusTransition attemptedOperation)
            : base("The study is checked out by another user.", status, currentUser, attemptedOperation)
            
        {
        }
    }
}
