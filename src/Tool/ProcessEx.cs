/*
 * Starts a program through the task scheduler, so that it runs as the interactive user and not
 * with the rights of the installation assistant.
 */
using System;

using Microsoft.Win32.TaskScheduler;

namespace InstallationAssistant.Tool
{
    public class ProcessEx
    {
        /// <summary>
        /// Registers a one-shot task for the interactive user, runs it and, when deleteTask is set,
        /// removes its registration again. Failures reach the caller.
        /// </summary>
        public void LaunchExeWithTaskScheduler(string path, string name, string description, bool deleteTask)
        {
            using (TaskService service = new TaskService())
            {
                TaskDefinition definition = service.NewTask();
                definition.RegistrationInfo.Description = description;
                definition.Principal.LogonType = TaskLogonType.InteractiveToken;
                definition.Principal.RunLevel = TaskRunLevel.LUA;
                definition.Actions.Add(new ExecAction(path, null, System.IO.Path.GetDirectoryName(path)));

                Task task = service.RootFolder.RegisterTaskDefinition(name, definition, TaskCreation.CreateOrUpdate, null, null, TaskLogonType.InteractiveToken);
                task.Run();

                if (deleteTask)
                    service.RootFolder.DeleteTask(name, false);
            }
        }
    }
}
