/*
 * Tests workflow tasks: progress totals that grow while the flow runs, an unmet init dependency
 * stopping the run, and a subtask error being raised on the parent while the parent still
 * finishes.
 */
using System;
using System.Collections.Generic;
using SensorView.Workflows;
using Xunit;

public class WorkflowTests
{
    /// <summary>
    /// This test subclass makes the task-queueing method callable from outside the workflow.
    /// </summary>
    private class Flow : WorkflowTask
    {
        public DynamicWorkflowTask Add(Action<DynamicWorkflowTask> onRun, int localWorkTotal = 1, WorkflowTask[] initDependencies = null)
        {
            return Queue(onRun: onRun, localWorkTotal: localWorkTotal, initDependencies: initDependencies);
        }
    }

    [Fact]
    public void RunsSubtasksAndReportsProgressTotals()
    {
        var flow = new Flow();
        var seen = new List<float>();
        flow.Add(t => t.OnLocalProgress(1), localWorkTotal: 2);
        var growing = flow.Add(t => t.OnLocalProgress(5), localWorkTotal: 2);
        flow.Progress += t => seen.Add(flow.WorkCompletedPercent);

        // Two subtasks of 2 units each give a total of 4 before the run.
        Assert.Equal(4, flow.WorkTotal);
        flow.Run();

        Assert.True(flow.Completed);
        // The first report is 1 of 4 units, which is 25 percent.
        Assert.Equal(25f, seen[0]);
        // A report of 5 exceeds the subtask's planned 2, so its total rises to 6 and the flow's
        // total becomes 2 + 6 = 8.
        Assert.Equal(6, growing.WorkTotal);
        Assert.Equal(8, flow.WorkTotal);
        Assert.Equal(100f, flow.WorkCompletedPercent);
    }

    [Fact]
    public void AnUnmetInitDependencyStopsTheRun()
    {
        // CatchErrors keeps the failure in LocalError instead of letting Run throw.
        var flow = new Flow { CatchErrors = true };
        var before = new Flow();
        var ran = false;
        // The dependency is never run here, so the dependent task cannot start.
        var dependent = flow.Add(t => ran = true, initDependencies: new WorkflowTask[] { before });

        flow.Run();
        Assert.False(ran);
        Assert.False(flow.Completed);
        Assert.IsType<WorkflowException>(flow.LocalError);

        before.Run();
        // With its dependency finished, the same task can now be run on its own.
        dependent.Run();
        Assert.True(ran);
    }

    [Fact]
    public void ASubtaskErrorReachesTheParentsErrorEvent()
    {
        var flow = new Flow();
        var failing = flow.Add(t => { throw new InvalidOperationException("boom"); });
        // The failing subtask catches its own exception, so the parent keeps going and reports
        // Completed.
        failing.CatchErrors = true;
        var errors = new List<WorkflowTask>();
        flow.Error += errors.Add;

        flow.Run();

        // The parent's Error event fires once, passing the failing subtask rather than the parent.
        Assert.Equal(new[] { failing }, errors);
        Assert.IsType<InvalidOperationException>(failing.LocalError);
        Assert.True(flow.Completed);
        Assert.False(failing.Completed);
    }
}
