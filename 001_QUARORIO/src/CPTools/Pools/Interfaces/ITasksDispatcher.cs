/*
 * Contract for a dispatcher that takes Task objects singly or as a list, checks and registers
 * them, reports whether it is enabled or processing, and can be reset, enabled, disabled or
 * stopped.
 */
using QUARORIO.Cloud.Publisher.Dispatcher;
using System.Collections.Generic;

namespace CPTools.Pools.Interfaces
{
    public interface ITasksDispatcher
    {
        bool Enabled { get; }

        void AddTask(Task task);

        bool Contains(Task task);

        void RegisterTask(Task task);

        void UnregisterTask(Task task);

        void AddTasks(List<Task> tasks);

        bool IsProcessing { get; }

        void Reset();

        void Enable();

        void Disable();

        void Stop();
    }
}
