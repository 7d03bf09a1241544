using System;

namespace SensorView.Workflows
{
    /// <summary>
    ///     Encapsulates a workflow task with custom delegates to override the standard task's <see cref="WorkflowTask.OnInit" />
    ///     and <see cref="WorkflowTask.OnRun" /> methods.
    /// </summary>
    public class DynamicWorkflowTask : WorkflowTask
    {
        private readonly Action<DynamicWorkflowTask> _onInit;
        private readonly Action<DynamicWorkflowTask> _onRun;

        /// <summary>
        /// Either delegate may be null; the missing phase then does nothing, and run does not visit
        /// Subtasks because OnRun is replaced.
        /// </summary>
        public DynamicWorkflowTask(Action<DynamicWorkflowTask> onInit = null, Action<DynamicWorkflowTask> onRun = null, int localWorkTotal = 1)
        {
            _onInit = onInit;
            _onRun = onRun;

            LocalWorkTotal = localWorkTotal;
        }

        /// <summary>
        /// Replaces the base init hook; subtasks are still initialized by the base Init afterwards.
        /// </summary>
        protected override void OnInit()
        {
            if (_onInit != null)
                _onInit(this);
        }

        protected override void OnRun()
        {
            if (_onRun != null)
                _onRun(this);
        }
    }
}
