/*
 * Loads one typing exercise from a UTF-8 text file and runs it as a timed session. The first line
 * is the title. Later lines are targets, except blank lines, lines starting with //, and valid
 * ChooseMode= or FinishMode= settings. State moves from Prepare to Input on Start, and to Finished
 * when the clock or the target count reaches its limit, checked on each one-second tick and on
 * NextTarget. Callers listen to SecondTick and Finished and pull each target with NextTarget.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;

namespace mtype
{
    public class InputTargets
    {
        public enum ChooseMode : int
        {
            Random,
            Sequential
        }
        public enum FinishMode : int
        {
            Time,
            Clear
        }
        public enum StateType : int
        {
            Prepare,
            Input,
            Finished
        }

        private string _path;
        private int _index;
        private int _count = 0;

        public string Path
        {
            get
            {
                return _path;
            }
            set
            {
                // A null, empty or missing path is ignored silently, so the previous path and
                // title stay; for a new object Path stays null and Prepare later throws.
                if (string.IsNullOrEmpty(value))
                    return;
                if (!File.Exists(value))
                    return;
                // Must be assigned before GetFirstLine runs, because its fallback for an empty
                // first line reads the Path property rather than its argument.
                _path = value;
                Title = GetFirstLine(value);
            }
        }
        public string Title { get; private set; }
        public StateType State { get; private set; }
        private ChooseMode _choose = ChooseMode.Random;
        public ChooseMode TargetChoose
        {
            get
            {
                return _choose;
            }
            set
            {
                // Mode changes are ignored outside Prepare, so a running or finished session keeps
                // its modes.
                if (State != StateType.Prepare)
                    return;
                _choose = value;
            }
        }
        private FinishMode _finish = FinishMode.Time;
        public FinishMode TargetFinish
        {
            get
            {
                return _finish;
            }
            set
            {
                if (State != StateType.Prepare)
                    return;
                _finish = value;
            }
        }
        public string CurrentTarget
        {
            get
            {
                // Null in Prepare, and also when no list is loaded or the index lies past its end.
                if (State == StateType.Prepare)
                    return null;
                if (_targets == null || _index >= _targets.Count)
                    return null;
                return _targets[_index];
            }
        }
        public int CurrentTime
        {
            get
            {
                return _second;
            }
        }
        public int CurrentCount
        {
            get
            {
                return _count;
            }
        }

        /// <summary>
        /// A Windows Forms timer, so Tick is raised through the message loop on the UI thread.
        /// </summary>
        private System.Windows.Forms.Timer _timer = new Timer() { Interval=1000 };
        private int _second = -1;

        private List<string> _targets = null;
        private List<int> _sortedIndex = null;

        private const int DEFAULT_FINISH_TIME = 60;
        private int _finishTime = DEFAULT_FINISH_TIME;

        private const string COMMENT_HEADER = "//";
        private const string CHOOSE_MODE_HEADER = "ChooseMode=";
        private const string FINISH_MODE_HEADER = "FinishMode=";

        public InputTargets()
        {
            Initialize();
        }
        public InputTargets(string path)
        {
            Path = path;
            Initialize();
        }
        private void Initialize()
        {
            State = StateType.Prepare;
            SetEvents();
        }
        private void SetEvents()
        {
            // Attached once per object, from the constructors, so repeated Start calls do not
            // stack handlers. SecondTick fires before the finish check, so listeners see the final
            // second, e.g. 60, before Finished.
            _timer.Tick += new EventHandler((s, e) =>
                {
                    _second++;
                    SecondTick(this, EventArgs.Empty);
                    if (IsFinished())
                    {
                        GoFinished();
                    }
                });
        }
        private bool IsFinished()
        {
            switch (State)
            {
                case StateType.Prepare:
                    return false;
                case StateType.Finished:
                    return true;
                case StateType.Input:
                    switch (_finish)
                    {
                        case FinishMode.Time:
                            // With the default limit of 60 and _second starting at 0, the 60th
                            // tick ends the session.
                            return (_second >= _finishTime);
                        case FinishMode.Clear:
                            // With 3 targets, NextTarget serves _count 0, 1 and 2; the fourth call
                            // raises _count to 3 and finishes.
                            return (_count >= _targets.Count);
                        default:
                            throw new ApplicationException("Illegal FinishType");
                    }
                default:
                    throw new ApplicationException("Illegal State");
            }
        }
        private void GoFinished()
        {
            // The guard lets this run only once even when both the timer and NextTarget see the
            // finish condition.
            if (State != StateType.Input)
                return;
            State = StateType.Finished;
            _timer.Stop();
            Finished(this, new SelectedEventArgs(0, ""));
        }

        public void Prepare()
        {
            State = StateType.Prepare;
            // Load runs after the state is reset to Prepare so that mode lines in the file pass
            // the setter guard; they override modes set earlier through the properties.
            if (!Load() || _targets == null || _targets.Count < 1)
            {
                // Throwing stops Start from entering Input with an empty list, or with the targets
                // of an earlier load when this one failed.
                throw new ApplicationException("No Target");
            }
        }
        public void Start()
        {
            Prepare();
            // Starts at -1 so the first NextTarget call raises it to 0.
            _count = -1;
            _second = 0;
            if (_choose == ChooseMode.Random)
            {
                _sortedIndex = Utility.MakeShuffledList(_targets.Count);
            }
            State = StateType.Input;
            _timer.Start();
        }
        public string NextTarget()
        {
            // After finishing, the last target is returned again without advancing.
            if (State == StateType.Finished)
            {
                return _targets[_index];
            }
            if (State == StateType.Prepare)
                return null;
            // Incremented before the finish check, so in Clear mode the call after the last target
            // ends the session instead of serving another.
            _count++;
            if (IsFinished())
            {
                GoFinished();
                return _targets[_index];
            }
            switch (_choose)
            {
                case ChooseMode.Random:
                    _index = _sortedIndex[Utility.ModPlus(_count, _sortedIndex.Count)];
                    break;
                case ChooseMode.Sequential:
                    // From the first target, wrapping as the Random branch does.
                    _index = Utility.ModPlus(_count, _targets.Count);
                    break;
                default:
                    throw new ApplicationException("Illegal SelectType");
            }

            return _targets[_index];
        }
        private bool Load()
        {
            if (string.IsNullOrEmpty(Path))
                return false;
            if (!File.Exists(Path))
                return false;
            string[] lines = null;
            try
            {
                lines = File.ReadAllLines(Path, Encoding.UTF8);
            }
            catch (Exception e)
            {
                Log.Error("InputTargets.Load Exception : " + e.ToString());
                return false;
            }
            // At least two lines are needed because the first is the title and never a target.
            if (lines == null || lines.Length < 2)
                return false;

            if (_targets == null)
                _targets = new List<string>();
            if (_targets.Count > 0)
                _targets.Clear();
            for (int i = 1; i < lines.Length; ++i)
            {
                var line = lines[i];
                if (string.IsNullOrEmpty(line))
                    continue;
                if (line.StartsWith(COMMENT_HEADER))
                    continue;
                // A ChooseMode= or FinishMode= line whose value is rejected is not consumed and
                // falls through to become a target.
                if (TryTranslateChooseMode(line))
                    continue;
                if (TryTranslateFinishMode(line))
                    continue;

                _targets.Add(line);
            }
            return (_targets.Count > 0);
        }
        private bool TryTranslateChooseMode(string line)
        {
            // The length check keeps a bare header with no value from being parsed.
            if(line.StartsWith(CHOOSE_MODE_HEADER) && line.Length > CHOOSE_MODE_HEADER.Length)
            {
                var chooseMode = TranslateChooseMode(line.Substring(CHOOSE_MODE_HEADER.Length));
                if(chooseMode.HasValue)
                {
                    TargetChoose = chooseMode.Value;
                    return true;
                }
            }
            return false;
        }
        private ChooseMode? TranslateChooseMode(string source)
        {
            int t = -1;
            // Only numbers are accepted: ChooseMode=1 gives Sequential, while
            // ChooseMode=Sequential or ChooseMode=7 is rejected.
            if (int.TryParse(source, out t) && Enum.IsDefined(typeof(ChooseMode), t))
            {
                return (ChooseMode)t;
            }
            return null;
        }
        private bool TryTranslateFinishMode(string line)
        {
            if(line.StartsWith(FINISH_MODE_HEADER) && line.Length > FINISH_MODE_HEADER.Length)
            {
                var finishMode = TranslateFinishMode(line.Substring(FINISH_MODE_HEADER.Length));
                if(finishMode.HasValue)
                {
                    TargetFinish = finishMode.Value;
                    return true;
                }
            }
            return false;
        }
        private FinishMode? TranslateFinishMode(string source)
        {
            int t = -1;
            if (int.TryParse(source, out t) && Enum.IsDefined(typeof(FinishMode), t))
            {
                return (FinishMode)t;
            }
            return null;
        }
        private string GetFirstLine(string path)
        {
            if (string.IsNullOrEmpty(path))
                return null;
            if (!File.Exists(path))
                return null;
            string line = null;
            try
            {
                using (StreamReader sr = new StreamReader(path, Encoding.UTF8))
                {
                    line = sr.ReadLine();
                    sr.Close();
                }
            }
            catch (Exception e)
            {
                Log.Error("InputTargets.GetFirstLine exception : " + e.ToString());
                return null;
            }
            // An empty first line falls back to the file name body, so data.itx gets the title
            // data.
            if (string.IsNullOrEmpty(line))
                line = System.IO.Path.GetFileNameWithoutExtension(Path);

            return line;
        }

        /// <summary>
        /// Initialized with empty handlers so they can be raised without a null check.
        /// </summary>
        public event EventHandler<SelectedEventArgs> Finished = (s, e) => { };
        public event EventHandler<EventArgs> SecondTick = (s, e) => { };
    }
}
