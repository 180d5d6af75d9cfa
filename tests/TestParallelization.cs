// WinForms under Mono (libgdiplus and pango beneath it) is not safe from two threads at once: a form
// made while another test class makes one can crash the runner, so the test classes run one at a time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]
