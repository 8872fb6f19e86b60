// The parts' windows and workers post to the thread that made them: run one test at a time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]
