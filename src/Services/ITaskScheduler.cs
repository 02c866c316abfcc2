namespace DranoRen.Services;

/// <summary>
/// Service for scheduling asynchronous tasks.
/// </summary>
public interface ITaskScheduler
{
    /// <summary>
    /// Schedules a task created by the given factory.
    /// </summary>
    /// <param name="taskFactory">Factory creating the task to run.</param>
    Task ScheduleTask(Func<Task> taskFactory);
}
