using Xunit;

// Mono's WinForms keeps one X connection for the process: tests that make windows must not run at once.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
