// Each test runs the program and the gallery as processes of their own: one at a time, so that a busy
// machine does not stretch a download past the script's waits.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]
