/*
 * Starts each task factory on the thread pool and returns its task.
 */
namespace DranoRen.Services;
public class TaskScheduler : ITaskScheduler
{
    public Task ScheduleTask(Func<Task> taskFactory)
    {
        // Task.Run unwraps the returned task, so its faults surface to callers.
        return Task.Run(() => taskFactory());
    }
}
