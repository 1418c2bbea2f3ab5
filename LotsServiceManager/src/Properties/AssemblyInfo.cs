using System.Runtime.CompilerServices;

// The tests map script rows through the internal LotsRepeatManager.PopRepeat.
[assembly: InternalsVisibleTo("Backend.Tests")]
