// The engine stand-in is one process-wide player loop: tests run one at a time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]
