using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Win32;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace BluStack.Tests
{
    // Runs the real forms on a UI thread of the tests' own and pumps its messages, reaches their
    // private members, answers their modal dialogs, and reads back what the BluStackDll stand-in
    // printed on standard error.
    static class Ui
    {
        /// <summary>
        /// Everything the tests write lives under this folder, and each run starts by wiping it.
        /// </summary>
        public static readonly String Root = Path.Combine(Path.GetTempPath(), "blustack-tests");
        // A copy of the stand-in's sample world in stubs/world, for the tests to change.
        public static readonly String World = Path.Combine(Root, "world");
        private static readonly String standInLog = Path.Combine(Root, "stderr.log");
        /// <summary>
        /// The queue has a single consumer thread, so the tests' bodies run one at a time, in the
        /// order they were added.
        /// </summary>
        private static readonly BlockingCollection<Action> tests = new BlockingCollection<Action>();
        private static readonly List<System.Windows.Forms.Timer> dialogHandlers = new List<System.Windows.Forms.Timer>();

        [DllImport("libc")]
        private static extern int open(String path, int flags, int mode);

        [DllImport("libc")]
        private static extern int dup2(int oldfd, int newfd);

        static Ui()
        {
            // A folder left over from an earlier run is removed because File.Copy in CopyFolder
            // throws on a file that already exists.
            if (Directory.Exists(Root))
            {
                Directory.Delete(Root, true);
            }
            Directory.CreateDirectory(Root);
            // the program's working folder, where the FTP dialog's downloads land under Mono
            Environment.CurrentDirectory = Root;
            // Keeps the registry the program reads and writes under Root, so every run starts from
            // an empty one.
            Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", Path.Combine(Root, "registry"));
            CopyFolder(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "world"), World);
            // These are set before the program starts, so it works on the copies in World.
            Environment.SetEnvironmentVariable("BLUSTACK_DEVICES", Path.Combine(World, "devices"));
            Environment.SetEnvironmentVariable("BLUSTACK_SHARE", Path.Combine(World, "share"));
            // O_WRONLY | O_CREAT | O_APPEND, 0644
            dup2(open(standInLog, 0x441, 420), 2);
            Thread thread = new Thread(delegate ()
            {
                foreach (Action test in tests.GetConsumingEnumerable())
                {
                    test();
                }
            });
            // A background thread doesn't keep the test process alive once the tests end.
            thread.IsBackground = true;
            // Windows Forms expects its UI thread to be single-threaded apartment.
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
        }

        public static void CopyFolder(String from, String to)
        {
            Directory.CreateDirectory(to);
            foreach (String file in Directory.GetFiles(from))
            {
                File.Copy(file, Path.Combine(to, Path.GetFileName(file)));
            }
            foreach (String folder in Directory.GetDirectories(from))
            {
                CopyFolder(folder, Path.Combine(to, Path.GetFileName(folder)));
            }
        }

        // Runs the program's own start, with the settings of its first start unless told to keep them,
        // and the test inside its message loop.
        public static void RunProgram(Action<WSControllerForm> test, bool keepSettings = false)
        {
            if (!keepSettings)
            {
                // Passing false means a missing key is not an error.
                Registry.LocalMachine.DeleteSubKeyTree("Software\\Welsabex", false);
            }
            Run(delegate
            {
                Exception failure = null;
                // Earlier runs' windows only hide, so they can still be open; Single throws unless
                // exactly one new controller form appeared.
                List<Form> earlier = Application.OpenForms.Cast<Form>().ToList();
                EventHandler idle = null;
                idle = delegate
                {
                    // The handler is unhooked first so that it runs once, even though the test
                    // pumps messages and goes idle again.
                    Application.Idle -= idle;
                    WSControllerForm form = Application.OpenForms.Cast<Form>().Except(earlier).OfType<WSControllerForm>().Single();
                    try
                    {
                        test(form);
                    }
                    catch (Exception e)
                    {
                        failure = e;
                    }
                    // The entry point returns only after this handler ends and the loop sees the
                    // exit.
                    Application.ExitThread();
                    // the window only hides on closing: its timers stop with its components
                    Get<System.ComponentModel.IContainer>(form, "components").Dispose();
                };
                Application.Idle += idle;
                // This blocks until the program's message loop ends; the idle handler runs inside
                // that loop.
                typeof(WSControllerForm).Assembly.EntryPoint.Invoke(null, null);
                if (failure != null)
                {
                    // Rethrows with the test's own stack trace rather than this one.
                    ExceptionDispatchInfo.Capture(failure).Throw();
                }
            });
        }

        // Runs the test on the one UI thread of the whole run: Mono's WindowsFormsSynchronizationContext
        // posts to the thread that first made one.
        public static void Run(Action test)
        {
            Exception failure = null;
            ManualResetEventSlim done = new ManualResetEventSlim();
            tests.Add(delegate
            {
                try
                {
                    // Application.Run puts the thread's context back when it ends
                    SynchronizationContext.SetSynchronizationContext(new WindowsFormsSynchronizationContext());
                    test();
                }
                catch (Exception e)
                {
                    failure = e;
                }
                // The dialog handlers are disposed on the thread that made them, so none of them
                // answers a later test's dialogs.
                dialogHandlers.ForEach(timer => timer.Dispose());
                dialogHandlers.Clear();
                done.Set();
            });
            // This blocks the calling thread with no timeout until the UI thread has run the test.
            done.Wait();
            if (failure != null)
            {
                ExceptionDispatchInfo.Capture(failure).Throw();
            }
        }

        // Pumps the UI thread's messages until done() holds.
        public static void Until(Func<bool> done, int seconds = 30)
        {
            Stopwatch watch = Stopwatch.StartNew();
            while (!done())
            {
                // On timeout the assertion throws on the UI thread, and Run rethrows it to the
                // caller.
                Assert.True(watch.Elapsed.TotalSeconds < seconds, "timed out");
                Application.DoEvents();
                Thread.Sleep(20);
            }
        }

        public static T Get<T>(object target, String field)
        {
            // Private fields declared on a base class are not found this way.
            return (T)target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(target);
        }

        public static object Call(object target, String method, params object[] args)
        {
            try
            {
                return target.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).Invoke(target, args);
            }
            catch (TargetInvocationException e)
            {
                // Rethrows the method's own exception with its stack trace rather than the
                // reflection wrapper.
                ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                // Never reached; it only ends this path with a throw.
                throw;
            }
        }

        // A user's click on a button, check box, radio button or menu item.
        public static void Click(object control)
        {
            // Controls and menu items share no public click method, but both raise Click from
            // OnClick.
            Call(control, "OnClick", EventArgs.Empty);
        }

        // Handles each modal form as it is shown, on the UI thread, while the form's own loop runs,
        // until the test ends.
        public static System.Windows.Forms.Timer OnDialog(Action<Form> handle)
        {
            HashSet<Form> seen = new HashSet<Form>();
            System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer();
            timer.Interval = 100;
            timer.Tick += delegate
            {
                // The list is copied because handling a form can open or close others while the
                // loop runs.
                foreach (Form form in Application.OpenForms.Cast<Form>().ToList())
                {
                    // A form that stays open is handled only once, not again on every tick.
                    if (form.Modal && form.Visible && seen.Add(form))
                    {
                        handle(form);
                    }
                }
            };
            timer.Start();
            dialogHandlers.Add(timer);
            return timer;
        }

        // Answers each message box with the next of the answers; returns the texts they showed.
        public static List<String> Answer(params String[] answers)
        {
            List<String> texts = new List<String>();
            System.Windows.Forms.Timer timer = null;
            timer = OnDialog(delegate (Form box)
            {
                if (box.GetType().Name != "MessageBoxForm")
                {
                    return;
                }
                // Any modal form that is not a message box is skipped, yet it is still recorded as
                // seen.
                texts.Add(Get<String>(box, "msgbox_text"));
                // Stopping after the last answer leaves any further boxes unanswered instead of
                // reading past the end of answers.
                if (texts.Count == answers.Length)
                {
                    timer.Stop();
                }
                Press(box, answers[texts.Count - 1]);
            });
            return texts;
        }

        public static void Press(Control parent, String text)
        {
            // The button must exist: Find returns null when none matches.
            Find<Button>(parent, b => b.Text == text).PerformClick();
        }

        public static T Find<T>(Control parent, Func<T, bool> match) where T : Control
        {
            foreach (Control child in parent.Controls)
            {
                // Depth-first, so the first match in Controls order wins, and a child is checked
                // before its descendants.
                T found = (child as T != null && match((T)child)) ? (T)child : Find(child, match);
                if (found != null)
                {
                    return found;
                }
            }
            return null;
        }

        public static long Mark()
        {
            return new FileInfo(standInLog).Length;
        }

        // What the stand-in printed since the mark.
        public static String StandInSaid(long mark)
        {
            // ReadWrite sharing is needed because descriptor 2 keeps the log open for writing.
            using (FileStream file = new FileStream(standInLog, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            {
                file.Position = mark;
                return new StreamReader(file).ReadToEnd();
            }
        }
    }
}
