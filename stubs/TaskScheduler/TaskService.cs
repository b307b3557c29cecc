namespace Microsoft.Win32.TaskScheduler
{
    public class TaskService
    {
    }

    public class TaskDefinition
    {
    }
}
