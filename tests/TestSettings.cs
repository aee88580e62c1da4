using Xunit;

// The Windows Forms tests show forms and dialogs: under Mono they run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
