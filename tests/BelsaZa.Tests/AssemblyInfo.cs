using Xunit;

// The app's stand-ins keep global state (data folder, secure storage, the phone), so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
