namespace Push {
    /// <summary>
    ///   Keys for looking up localized strings.
    /// </summary>
    internal enum Str {
        
        MSG_PACKAGE_EXECUTED_SUCCESSFULLY,
        
        MSG_PROGRESS_MACHINES_PROCESSED,
        
        MSG_PROGRESS_PERCENT_COMPLETED,
        
        MSG_PUSH_TASK_STARTED,
        
        MSG_PUSH_TASK_FINISHED,
        
        MSG_PUSH_TASK_STATS,
        
        ERR_MSG_EXCEPTION,
        
        MSG_CANCEL_REQUESTED,
        
        MSG_PROGRESS_MACHINES_COMPLETED,
    }
}
