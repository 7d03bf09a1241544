/*
 * Runs a tree of tasks in two phases: Init calls OnInit and then initializes each subtask, and Run
 * initializes late if needed before OnRun runs the subtasks in order as CurrentSubtask. A task
 * initializes at most once and only after all its InitDependencies have Completed. Subtask events
 * are forwarded to the parent as the tree is walked. Work totals, completion and progress text
 * combine each task's local state with that of its subtasks.
 */
using System;
using System.Collections.Generic;

namespace SensorView.Workflows
{
    /// <summary>
    ///     Represents a callback to a subscriber of any of the event-handlers of <see cref="WorkflowTask" />.
    /// </summary>
    /// <param name="task">
    ///     The task to which the event-handler belongs, usually the object that issued the event, unless it's a
    ///     bubbling event, in which case it may be issued through the <see cref="WorkflowTask.CurrentSubtask" />.
    /// </param>
    public delegate void WorkflowEventHandler(WorkflowTask task);

    /// <summary>
    ///     A base type that can encapsulate a workflow task made up of subtasks and can be queued for sequential execution.
    /// </summary>
    public abstract class WorkflowTask
    {
        public string Description { get; set; }

        protected WorkflowTask()
        {
            Description = string.Empty;
            Subtasks = new List<WorkflowTask>();
            InitDependencies = new List<WorkflowTask>();
            AllowEarlyInit = true;
        }

        protected bool AllowEarlyInit { get; set; }
        protected List<WorkflowTask> InitDependencies { get; set; }
        public bool Initialized { get; protected set; }

        public event WorkflowEventHandler PreInit;
        public event WorkflowEventHandler PostInit;

        /// <summary>
        /// Dependencies count only once Completed, which OnPostRun sets after a full run; an empty
        /// list is always met.
        /// </summary>
        protected bool InitDependenciesMet
        {
            get { return !InitDependencies.Exists(d => !d.Completed); }
        }


        public bool Init()
        {
            return Init(true, CatchErrors);
        }

        protected bool Init(bool isEarlyInit, bool catchErrors)
        {
            // With catching on, the body runs again with catching off; an exception is stored in
            // LocalError and raised through Error, and Initialized stays false if it was thrown
            // before OnPostInit.
            if (catchErrors)
            {
                try
                {
                    Init(isEarlyInit, false);
                }
                catch (Exception exception)
                {
                    LocalError = exception;
                    OnError(this);
                }
            }
            else
            {
                // Returns without work once initialized or failed, when early init is refused, or
                // while any dependency is unfinished; callers read the outcome from the returned
                // flag.
                if (Initialized || HasLocalError || (isEarlyInit && !AllowEarlyInit) || !InitDependenciesMet)
                    return Initialized;

                OnPreInit();
                OnInit();

                // Each subtask is tried early with its own CatchErrors; one that refuses or waits
                // on dependencies stays uninitialized here and initializes later inside its own
                // Run.
                foreach (WorkflowTask subtask in Subtasks)
                {
                    // Subtask errors reach this task's OnError, which raises this task's Error
                    // with the failing subtask as argument.
                    subtask.Error += OnError;
                    subtask.Init();
                }

                OnPostInit();
            }

            return Initialized;
        }

        protected virtual void OnPreInit()
        {
            SignalEvent(PreInit);
        }

        protected virtual void OnInit()
        {
        }

        protected virtual void OnPostInit()
        {
            Initialized = true;
            SignalEvent(PostInit);
        }


        /// <summary>
        /// Only records settings and appends to Subtasks; events are wired later by Init and OnRun.
        /// </summary>
        protected T Queue<T>(T subtask, bool allowEarlyInit = true, WorkflowTask[] initDependencies = null) where T : WorkflowTask
        {
            subtask.AllowEarlyInit = allowEarlyInit;

            if (initDependencies != null)
                subtask.InitDependencies.AddRange(initDependencies);

            Subtasks.Add(subtask);
            return subtask;
        }

        protected DynamicWorkflowTask Queue(Action<DynamicWorkflowTask> onInit = null, Action<DynamicWorkflowTask> onRun = null, int localWorkTotal = 1, string description = null, bool allowEarlyInit = true, WorkflowTask[] initDependencies = null)
        {
            if (onInit == null && onRun == null)
                throw new ArgumentNullException("onRun");

            return Queue(new DynamicWorkflowTask(onInit, onRun, localWorkTotal) { Description = description }, allowEarlyInit, initDependencies);
        }


        public List<WorkflowTask> Subtasks { get; set; }
        public WorkflowTask CurrentSubtask { get; set; }

        public bool CatchErrors { get; set; }
        public Exception LocalError { get; set; }


        public bool Completed { get; protected set; }

        public event WorkflowEventHandler PreRun;
        public event WorkflowEventHandler PreSubtaskRun;

        public event WorkflowEventHandler PostRun;
        public event WorkflowEventHandler PostSubtaskRun;


        public void Run()
        {
            Run(CatchErrors);
        }

        protected void Run(bool catchErrors)
        {
            if (catchErrors)
            {
                try
                {
                    Run(false);
                }
                catch (Exception exception)
                {
                    LocalError = exception;
                    OnError(this);
                }
            }
            else
            {
                // Late init ignores AllowEarlyInit but still waits on dependencies; an init
                // failure caught into LocalError ends the run without throwing, while any other
                // failure to initialize throws below.
                Init(false, CatchErrors);

                if (HasLocalError)
                    return;

                if (!Initialized)
                    throw new WorkflowException("Failed to initialize, probably due to an unmet dependency.");

                OnPreRun();
                OnRun();
                OnPostRun();
            }
        }

        protected virtual void OnPreRun()
        {
            SignalEvent(PreRun);
        }

        protected virtual void OnRun()
        {
            // Count is read on each pass, so subtasks queued while an earlier one runs also run in
            // this loop.
            for (int i = 0; i < Subtasks.Count; i++)
            {
                WorkflowTask subtask = Subtasks[i];

                subtask.Progress += (_ => OnProgress());

                // These add the current handler lists of PreSubtaskRun and PostSubtaskRun, so
                // handlers added to them later do not reach this subtask; the subtask raises them
                // with itself as argument.
                subtask.PreRun += PreSubtaskRun;
                subtask.PostRun += PostSubtaskRun;

                CurrentSubtask = subtask;
                subtask.Run();
            }
        }

        protected virtual void OnPostRun()
        {
            // Tops local progress up to LocalWorkTotal so a finished task reports all its own work
            // done.
            if (LocalWorkCompleted < LocalWorkTotal)
                OnLocalProgress(LocalWorkTotal);

            Completed = true;
            SignalEvent(PostRun);
        }


        protected int LocalWorkTotal { get; set; }
        protected int LocalWorkCompleted { get; set; }

        public event WorkflowEventHandler Progress;
        public event WorkflowEventHandler Error;

        public int WorkTotal
        {
            // Reading this calls Init, since OnInit may queue subtasks; if init cannot happen yet,
            // the virtual estimate is used instead.
            get { return LocalWorkTotal + (Init() ? SubtaskWorkTotal : EstimateSubtaskWorkTotal()); }
        }

        private int SubtaskWorkTotal
        {
            get { return CollectionHelper.FoldLeft<WorkflowTask, int>((t, s) => t + s.WorkTotal, 0, Subtasks); }
        }

        protected virtual int EstimateSubtaskWorkTotal()
        {
            return SubtaskWorkTotal;
        }

        public int WorkCompleted
        {
            get { return LocalWorkCompleted + CollectionHelper.FoldLeft<WorkflowTask, int>((t, s) => t + s.WorkCompleted, 0, Subtasks); }
        }

        public float WorkCompletedPercent
        {
            get
            {
                int total = WorkTotal;
                // A total of zero or less yields 0; otherwise 3 done of 12 gives 25.
                return (total <= 0) ? 0f : (WorkCompleted * 100f / total);
            }
        }

        public virtual void OnLocalProgress(int localWorkCompleted)
        {
            // Overshoot grows the total by at least 10 percent and one unit: 15 done of 10 makes
            // the total (int)max(16.5, 16) = 16, and 5 done of 1 makes it 6.
            if (localWorkCompleted > LocalWorkTotal)
                LocalWorkTotal = (int)Math.Max(localWorkCompleted * 1.1, localWorkCompleted + 1);

            LocalWorkCompleted = localWorkCompleted;

            OnProgress();
        }

        public void OnLocalProgressPercent(float percentCompleted)
        {
            // Truncates toward zero: 37.5 percent of 200 gives 75; an unchanged count raises no
            // Progress.
            var localWorkCompleted = (int)(LocalWorkTotal * percentCompleted / 100f);

            if (localWorkCompleted != LocalWorkCompleted)
                OnLocalProgress(localWorkCompleted);
        }

        private void OnProgress()
        {
            SignalEvent(Progress);
        }

        public virtual string GetProgressDescription(string prefix = null, int depth = 1, string separator = " - ")
        {
            // Unnamed tasks add nothing to the text, so they do not use up a level of depth.
            if (string.IsNullOrEmpty(Description))
                depth++;

            prefix = (!Completed && !string.IsNullOrEmpty(Description)) ? (string.IsNullOrEmpty(prefix) ? Description : string.Format("{0}{1}{2}", prefix, separator, Description)) : ((prefix ?? string.Empty));

            WorkflowTask subtask = CurrentSubtask;

            // With the default depth of 1, a running task named Scan whose current subtask is Read
            // returns Scan - Read; the call for Read gets depth 0 and stops there.
            return (depth == 0 || subtask == null || subtask.Completed)
                ? prefix
                : subtask.GetProgressDescription(prefix, depth - 1, separator);
        }


        public bool HasLocalError
        {
            get { return LocalError != null; }
        }

        public virtual void OnError(WorkflowTask task)
        {
            SignalEvent(Error, task);
        }


        private void SignalEvent(WorkflowEventHandler handler, WorkflowTask task = null)
        {
            if (handler != null)
                handler(task ?? this);
        }
    }
}
