/*
 * STAND-IN for the Windows task scheduler, which this machine lacks. It holds only what
 * InstallationAssistant's ProcessEx calls: a task is registered in the root folder of this process
 * and, when run, starts its action's program with its arguments and working folder.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace Microsoft.Win32.TaskScheduler
{
    public enum TaskLogonType { InteractiveToken }

    public enum TaskRunLevel { LUA }

    public enum TaskCreation { CreateOrUpdate }

    public sealed class TaskService : IDisposable
    {
        /// <summary>
        /// Each service gets its own empty in-memory root folder here, while the real library's
        /// root folder shows the tasks registered on the machine.
        /// </summary>
        public TaskFolder RootFolder { get; } = new TaskFolder();

        public TaskDefinition NewTask()
        {
            return new TaskDefinition();
        }

        public void Dispose()
        {
        }
    }

    public class TaskDefinition
    {
        public RegistrationInfo RegistrationInfo { get; } = new RegistrationInfo();
        public TaskPrincipal Principal { get; } = new TaskPrincipal();
        public ActionCollection Actions { get; } = new ActionCollection();
    }

    public class RegistrationInfo
    {
        public string Description { get; set; }
    }

    public class TaskPrincipal
    {
        public TaskLogonType LogonType { get; set; }
        public TaskRunLevel RunLevel { get; set; }
    }

    public class ActionCollection : List<ExecAction>
    {
    }

    public class ExecAction
    {
        public string Path { get; }
        public string Arguments { get; }
        public string WorkingDirectory { get; }

        public ExecAction(string path, string arguments, string workingDirectory)
        {
            Path = path;
            Arguments = arguments;
            WorkingDirectory = workingDirectory;
        }
    }

    public class TaskFolder
    {
        private readonly Dictionary<string, Task> _tasks = new Dictionary<string, Task>();

        public Task RegisterTaskDefinition(string path, TaskDefinition definition, TaskCreation createType, string userId, string password, TaskLogonType logonType)
        {
            return _tasks[path] = new Task(definition);
        }

        public void DeleteTask(string name, bool exceptionOnNotExists)
        {
            if (!_tasks.Remove(name) && exceptionOnNotExists)
                throw new ArgumentException("The task '" + name + "' does not exist.");
        }
    }

    public class Task
    {
        private readonly TaskDefinition _definition;

        internal Task(TaskDefinition definition)
        {
            _definition = definition;
        }

        public void Run()
        {
            // Starts each action as a child of this process with this process's rights and ignores
            // the principal, unlike the real scheduler, which runs the task as the interactive
            // user.
            foreach (ExecAction action in _definition.Actions)
            {
                Process.Start(new ProcessStartInfo(action.Path, action.Arguments ?? "")
                {
                    WorkingDirectory = action.WorkingDirectory ?? "",
                    UseShellExecute = false
                });
            }
        }
    }
}
