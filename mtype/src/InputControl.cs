/*
 * Runs one timed typing drill screen: sentences from an InputTargets source are drawn onto a
 * picture box, the user types each into a text box and presses Enter, and exact matches add their
 * length to a running character total. SetInputDrill must be called before FadeIn, which prepares
 * the targets and fades the text in. When the fade ends, a one-shot PostTimerAction unlocks input
 * and shows the first sentence. A wrong Enter marks the first differing position instead of
 * advancing. When the targets raise Finished, input locks and the score is recorded, and Escape
 * then fades out and raises this control's Finished.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Text;
using System.Linq;

namespace mtype
{
    public class InputControl : CentralUserControl
    {
        /// <summary>
        /// Key presses are ignored until the state reaches Input, which only FadeIn's
        /// post-animation action sets. Once OnFinished sets Finished, only Escape is acted on.
        /// </summary>
        enum ControlState { Initialize, Loaded, Input, Finished }
        public const int DT_NORMAL = 30;
        Label TimeArea = new Label()
        {
            Anchor = (AnchorStyles.Left | AnchorStyles.Right),
            BackColor = Config.D.BackColor,
            ForeColor = Config.D.TextColor,
            TextAlign = ContentAlignment.MiddleCenter,
        };
        PictureBox TargetArea = new PictureBox()
        {
            Anchor = (AnchorStyles.Left | AnchorStyles.Right),
            BackColor = Config.D.BackColor,
        };
        /// <summary>
        /// Starts disabled and read-only. FadeIn's post-animation action unlocks it, and OnFinished
        /// locks it again.
        /// </summary>
        TextBox InputArea = new TextBox()
        {
            Anchor = (AnchorStyles.Left | AnchorStyles.Right),
            BackColor = Config.D.BackColor,
            ForeColor = Config.D.TextColor,
            TextAlign = HorizontalAlignment.Left,
            Multiline = false,
            ReadOnly = true,
            Enabled = false,
        };
        Label MessageArea = new Label()
        {
            Anchor = (AnchorStyles.Left | AnchorStyles.Right),
            BackColor = Config.D.BackColor,
            ForeColor = Config.D.TextColor,
            TextAlign = ContentAlignment.MiddleCenter,
        };

        /// <summary>
        /// Its ratio drives the colour fade in SetColor, and its stopping triggers PostTimerAction.
        /// </summary>
        AnimationTimer Animation = new AnimationTimer();

        ControlState State;
        InputTargets _targets;
        /// <summary>
        /// The sentence with the {{ }} markers stripped; typed text is compared against this.
        /// </summary>
        string _currentTarget;
        /// <summary>
        /// Characters credited: the full length of each correct sentence plus, at the end, the
        /// matching prefix of the unfinished one.
        /// </summary>
        int _totalCount;
        /// <summary>
        /// One-shot continuation run by the Tick handler once the animation has stopped, then set
        /// to null.
        /// </summary>
        Action PostTimerAction;

        public InputControl()
        {
            State = ControlState.Initialize;
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Dock = DockStyle.Fill;
            SetControls();
            SetEvents();
        }

        /// <summary>
        /// _targets is dereferenced at once, so SetInputDrill must come first. Start is called only
        /// after the fade-in animation finishes, inside the post-timer action.
        /// </summary>
        public override void FadeIn()
        {
            _targets.Prepare();
            UpdateStatus();
            PostTimerAction = new Action(() =>
            {
                _totalCount = 0;
                InputArea.Text = "";
                InputArea.Enabled = true;
                InputArea.ReadOnly = false;
                InputArea.ImeMode = ImeMode.On;
                InputArea.Focus();
                State = ControlState.Input;
                _targets.Start();
                GoNext();
            });
            Animation.StartIncrease(DT_NORMAL, 10);
        }
        /// <summary>
        /// The previous source's handlers are removed before the new source is hooked, so replacing
        /// the drill never leaves two sources updating this control.
        /// </summary>
        public void SetInputDrill(InputTargets targets)
        {
            if (_targets != null)
            {
                _targets.SecondTick -= _targets_SecondTick;
                _targets.Finished -= _targets_Finished;
            }
            _targets = targets;
            _targets.SecondTick += _targets_SecondTick;
            _targets.Finished += _targets_Finished;
        }

        /// <summary>
        /// Initialised with an empty handler so it can be invoked without a null check when nobody
        /// has subscribed.
        /// </summary>
        public event EventHandler<SelectedEventArgs> Finished = new EventHandler<SelectedEventArgs>((s, e) => { });

        void _targets_Finished(object sender, SelectedEventArgs e)
        {
            OnFinished();
        }

        void _targets_SecondTick(object sender, EventArgs e)
        {
            TimeCount();
        }

        void SetControls()
        {
            if (this.Controls.Count > 0)
                return;
            this.BackColor = Color.Black;
            if (this.Controls.Count > 0)
                this.Controls.Clear();
            this.Controls.Add(TimeArea);
            this.Controls.Add(TargetArea);
            this.Controls.Add(InputArea);
            this.Controls.Add(MessageArea);
        }

        void SetEvents()
        {
            this.Load += new EventHandler((s, e) => { State = ControlState.Loaded; });
            this.Resize += new EventHandler((s, e) => { AdjustSize(); });
            Animation.Tick += new EventHandler((sender, e) =>
            {
                SetColor();
                // Runs the continuation on the first tick after the animation stops. Clearing it
                // afterwards makes it run once.
                if (!Animation.IsAnimating && PostTimerAction != null)
                {
                    PostTimerAction.Invoke();
                    PostTimerAction = null;
                }
            });
            // Also hooked on the control itself, so Escape is still handled after OnFinished
            // disables the text box and focuses the control.
            this.KeyPress += new KeyPressEventHandler(InputArea_KeyPress);
            InputArea.KeyPress += new KeyPressEventHandler(InputArea_KeyPress);
        }

        /// <summary>
        /// Stacks the areas top to bottom and rebuilds the fonts and brushes that SetTarget and
        /// SetDiffIndicator draw with. Those methods therefore depend on a resize having happened
        /// first.
        /// </summary>
        void AdjustSize()
        {
            if (TargetArea == null)
                return;
            // Each LastFullCharSize value is read right after its own GetFontSize call, before the
            // next call.
            float typeDefaultFontSize = Utility.GetFontSize(this, Config.D.TypeFont, this.Padding, 40, 4);
            SizeF largeFull = Utility.LastFullCharSize;
            float uiDefaultFontSize = Utility.GetFontSize(this, Config.D.UIFont, this.Padding, DT_NORMAL, 4);
            SizeF smallFull = Utility.LastFullCharSize;
            float messageDefaultFontSize = Utility.GetFontSize(this, Config.D.UIFont, this.Padding, DT_NORMAL, 10);
            SizeF messageFull = Utility.LastFullCharSize;
            // Time
            TimeArea.Font = new Font(Config.D.UIFont, uiDefaultFontSize);
            TimeArea.Top = 0;
            TimeArea.Height = (int)(smallFull.Height * 1.5f);
            // Target                  
            TargetFont = new Font(Config.D.TypeFont, typeDefaultFontSize);
            TargetBrush = new SolidBrush(Config.D.TextColor);
            EmphasizedFont = new Font(Config.D.TypeFont, typeDefaultFontSize, FontStyle.Bold);
            EmphasizedBrush = new SolidBrush(EM_COLOR);
            BackgroundBrush = new SolidBrush(Config.D.BackColor);
            TargetArea.Top = TimeArea.Bottom;
            // Heights are multiples of the character height: 1.5 for the time line, 2 for input,
            // and 2.5 for the target, which leaves room for the ▲ row drawn under the sentence.
            TargetArea.Height = (int)(largeFull.Height * 2.5f);
            // Input
            InputArea.Font = new Font(Config.D.TypeFont, typeDefaultFontSize);
            InputArea.Top = TargetArea.Bottom;
            InputArea.Height = (int)(largeFull.Height * 2f);
            InputArea.Left = 0;
            InputArea.Width = this.ClientSize.Width;
            // Message
            MessageArea.Font = new Font(Config.D.UIFont, messageDefaultFontSize);
            // The message takes the bottom tenth. With a client height of 600 it starts at 540 and
            // is 60 high; integer division rounds both down.
            MessageArea.Top = this.ClientSize.Height * 9 / 10;
            MessageArea.Height = this.ClientSize.Height / 10;
        }

        /// <summary>
        /// Blends each area's text colour from the background toward TextColor by Animation.Ratio,
        /// so text appears or vanishes with the animation.
        /// </summary>
        private void SetColor()
        {
            Color newColor = Utility.InterpolateColor(Config.D.BackColor, Config.D.TextColor, Animation.Ratio);
            TimeArea.ForeColor = newColor;
            TargetArea.ForeColor = newColor;
            InputArea.ForeColor = newColor;
        }

        private void UpdateStatus()
        {
            if (_targets.State == InputTargets.StateType.Prepare)
            {
                TimeArea.Text = "(ready)";
            }
            if (_targets.State != InputTargets.StateType.Finished)
            {
                MessageArea.Text = "上と同じ文面を入力して、Enterキーを押してください。";
            }
            // Shows seconds, sentence count, characters credited so far and the stored best.
            // Math.Max displays negative time or count values as 0.
            TimeArea.Text = string.Format("{0}秒 問題数:{1} 総文字数:{2} 最高記録:{3}", Math.Max(_targets.CurrentTime, 0), Math.Max(_targets.CurrentCount, 0), _totalCount, Config.D.GetCurrentInputHiScoreChar());
        }
        const TextFormatFlags TEXT_FORMAT = TextFormatFlags.NoPrefix | TextFormatFlags.NoPadding;
        Font TargetFont;
        Font EmphasizedFont;
        Brush TargetBrush;
        Brush EmphasizedBrush;
        Brush BackgroundBrush;
        Color EM_COLOR = Color.Red;

        Bitmap _canvas;
        /// <summary>
        /// Renders the sentence and records its marker-free text in _currentTarget.
        /// </summary>
        private void SetTarget(string target)
        {
            // A new bitmap, sized to the current target area, is created for each sentence and the
            // previous one released. SetDiffIndicator later draws on this same bitmap.
            if (_canvas != null)
                _canvas.Dispose();
            _canvas = new Bitmap(TargetArea.Width, TargetArea.Height);
            Graphics g = Graphics.FromImage(_canvas);
            // GenericTypographic drops the default measuring padding, so the summed widths place
            // each piece directly after the previous one.
            StringFormat format = StringFormat.GenericTypographic;
            g.Clear(Config.D.BackColor);

            float x = 0;
            int pos = 0;
            StringBuilder current = new StringBuilder();
            // Plain parts use TargetFont, and parts inside {{ }} use the bold red font. For
            // "ab{{cd}}e" it draws "ab", then bold "cd" at the width of "ab", then "e", and
            // _currentTarget becomes "abcde".
            while (pos < target.Length)
            {
                int start = target.IndexOf("{{", pos);
                if (start >= pos)
                {
                    var end = target.IndexOf("}}", start);
                    // An unclosed "{{" fails this test, so the rest, braces included, is drawn and
                    // expected literally. An empty "{{}}" is skipped entirely.
                    if (end >= start + 2)
                    {
                        if (start > pos)
                        {
                            var sub = target.Substring(pos, start - pos);
                            var s = g.MeasureString(sub, TargetFont, 60000, format);
                            g.DrawString(sub, TargetFont, TargetBrush, new PointF(x, 0), format);
                            x += s.Width;
                            current.Append(sub);
                        }
                        if (end > start + 2)
                        {
                            var sub = target.Substring(start + 2, end - start - 2);
                            var s = g.MeasureString(sub, EmphasizedFont, 60000, format);
                            g.DrawString(sub, EmphasizedFont, EmphasizedBrush, new PointF(x, 0), format);
                            x += s.Width;
                            current.Append(sub);
                        }
                        pos = end + 2;
                        continue;
                    }
                }
                // The final plain piece is not measured, since nothing is drawn after it.
                var rest = target.Substring(pos);
                g.DrawString(rest, TargetFont, TargetBrush, new PointF(x, 0), format);
                current.Append(rest);
                break;
            }
            g.Dispose();
            _currentTarget = current.ToString();
            TargetArea.Image = _canvas;
        }
        /// <summary>
        /// Draws a yellow ▲ one row below the sentence, at the width of the first index characters
        /// of _currentTarget. The row is first filled with the background so an earlier marker
        /// disappears. For index below 1, a single space is measured only to get the row height,
        /// and the marker sits at x 0.
        /// </summary>
        private void SetDiffIndicator(int index)
        {
            var g = Graphics.FromImage(_canvas);
            var none = (index < 1);
            var str = none ? " " : _currentTarget.Substring(0, index);
            var size = g.MeasureString(str, TargetFont, 60000, StringFormat.GenericTypographic).ToSize();
            var x = none ? 0 : size.Width;
            var y = size.Height + 2;
            g.FillRectangle(BackgroundBrush, new Rectangle(0, y, _canvas.Width, size.Height));
            g.DrawString("▲", TargetFont, Brushes.Yellow, x, y);
            g.Dispose();
            TargetArea.Image = _canvas;
        }

        private void GoNext()
        {
            // Cleared first: on the last target NextTarget raises Finished, which counts what is
            // still in the box.
            InputArea.Text = "";
            SetTarget(_targets.NextTarget());
        }

        private void InputArea_KeyPress(object sender, KeyPressEventArgs e)
        {
            if (State == ControlState.Initialize)
                return;
            if (State == ControlState.Loaded)
                return;
            if (State == ControlState.Finished)
            {
                // The fade-out runs first, and Finished is raised only after the animation ends.
                if (e.KeyChar == (char)Keys.Escape)
                {
                    PostTimerAction = new Action(() =>
                    {
                        Finished(this, new SelectedEventArgs(0, ""));
                    });
                    Animation.StartDecrease(DT_NORMAL, 10);
                }
            }
            else if (State == ControlState.Input)
            {
                // Only Enter is examined. Other keys go on to the text box's normal editing.
                if (e.KeyChar == '\r')
                {
                    // The comparison is exact and case-sensitive against the marker-free sentence.
                    if (InputArea.Text == _currentTarget)
                    {
                        _totalCount += _currentTarget.Length;
                        GoNext();
                        UpdateStatus();
                    }
                    else
                    {
                        // Typing "abx" for "abcde" gives 2, placing the marker under "c". An empty
                        // box gives -1, which puts the marker at the start.
                        var i = GetDiffIndex(InputArea.Text, _currentTarget);
                        SetDiffIndicator(i);
                    }
                }
            }
        }
        /// <summary>
        /// Returns the first index where the strings differ, or the shorter length when one is a
        /// prefix of the other ("ab" against "abcde" gives 2), or -1 when either is null or empty.
        /// </summary>
        private int GetDiffIndex(string str1, string str2)
        {
            if (string.IsNullOrEmpty(str1) || string.IsNullOrEmpty(str2))
                return -1;
            int length = Math.Min(str1.Length, str2.Length);
            for (int i = 0; i < length; i++)
                if (str1[i] != str2[i])
                    return i;
            return length;
        }
        private void TimeCount()
        {
            UpdateStatus();
        }

        /// <summary>
        /// Runs when the targets report the drill is over. Input is locked, and focus moves to the
        /// control so Escape reaches its KeyPress handler.
        /// </summary>
        private void OnFinished()
        {
            State = ControlState.Finished;
            InputArea.ReadOnly = true;
            InputArea.Enabled = false;
            this.Focus();
            // Partial credit: typing "abcx" for "abcde" adds 3. If the box was just cleared by
            // GoNext, the index is -1 and nothing is added.
            var i = GetDiffIndex(InputArea.Text, _currentTarget);
            if (i > 0)
                _totalCount += i;
            UpdateStatus();
            // The result of AddInputScore selects the new-record message over the plain closing
            // one.
            if (Config.D.AddInputScore(_totalCount))
            {
                MessageArea.Text = "新記録おめでとうございます！（ESCキーで戻ります）";
            }
            else
            {
                MessageArea.Text = "おつかれさまでした。（ESCキーで戻ります）";
            }
        }
    }
}
