/*
 * Runs a timed typing drill as a WinForms control. Each item from the current Drill is loaded into
 * one of two Sentence objects, picked by the input style. Every keystroke is checked against that
 * sentence, while characters, keystrokes and misses are counted and a one-second timer counts down
 * from BEGIN_TIME. An AnimationTimer fades the label colours, and PostTimerAction holds the one
 * step to run when a fade ends: starting the timer and typing after the fade-in, or raising
 * Finished after the fade-out. SetDrill must be called before FadeIn. When time runs out the
 * result goes to Config.D.AddScore, and Enter or Escape then fades out and raises Finished.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Drawing;


using KeyInterpreter;



namespace mtype
{
	public class TypingControl : CentralUserControl
	{
		private enum ControlState
		{
			Initialize,
			Loaded,
			Typing,
			Finished,
		}

		/// <summary>
		/// Gates key handling: keys are scored only in Typing, and in Finished only Enter and
		/// Escape are acted on.
		/// </summary>
		private ControlState State;

		/// <summary>
		/// Seconds, because TypeTimer ticks every 1000 ms and TimeCount subtracts one per tick.
		/// </summary>
		public const int BEGIN_TIME = 60;
		public const int DT_NORMAL = 30;


		private Label lText;
		private Label lRuby;
		private Label lTime;
		private Label lScore;
		private Label lNext;

		/// <summary>
		/// Run once by the Animation.Tick handler when the animation stops, then cleared, so each
		/// fade triggers at most one follow-up.
		/// </summary>
		private Action PostTimerAction;

		private List<Sentence> Sentences;
		private int SentenceIndex;
		public int TypeTime { get; private set; }
		public int TypeCount { get; private set; }
		public int MissCount { get; private set; }
		public int CharCount { get; private set; }
		private AnimationTimer Animation = new AnimationTimer();
		private Timer TypeTimer = new Timer
		{
			Interval = 1000,
		};

		private Drill CurrentDrill;
		public event EventHandler<SelectedEventArgs> Finished = (s, e) => { };

		/// <summary>
		/// Values for SetInputStyle; they match the order Sentences is built in the constructor,
		/// roman first, kana second.
		/// </summary>
		public const int ROMAN = 0;
		public const int KANA = 1;


		public TypingControl()
		{
			State = ControlState.Initialize;
			AutoScaleMode = AutoScaleMode.Font;
			Dock = DockStyle.Fill;


			Sentences = new List<Sentence>
			{
				Sentence.SentenceRoman,
				Sentence.SentenceKana,
			};

			SetControls();
			SetEvents();
		}

		public void SetDrill(Drill d)
		{
			CurrentDrill = d;
		}

		public override void FadeIn()
		{
			if (CurrentDrill == null)
			{
				throw new ApplicationException("No Drill!");
			}

			Reset();
			SetNewSentence();
			UpdateStatus();
			PostTimerAction = () =>
			{
				Focus();
				TypeTimer.Enabled = true;
				State = ControlState.Typing;
			};
			// Typing only starts when this fade-in completes, so keys pressed during the fade
			// reach base unscored because State is not yet Typing.
			Animation.StartIncrease(DT_NORMAL, 10);
		}

		public void Reset()
		{
			TypeTime = BEGIN_TIME;
			TypeCount = 0;
			MissCount = 0;
			CharCount = 0;

			CurrentDrill.Reset();
		}

		/// <summary>
		/// Used directly as the index into Sentences.
		/// </summary>
		public void SetInputStyle(int style)
		{
			SentenceIndex = style;
		}

		#region setup
		private Label MakeLabel()
		{
			return new Label
			{
				AutoSize = false,
				ForeColor = Config.D.BackColor, // intentional set
				BackColor = Config.D.BackColor,
			};
		}

		private void SetControls()
		{
			// Keeps a repeated call from adding a second set of labels.
			if (lScore != null) return;

			BackColor = Color.Black;

			lText = MakeLabel();
			lText.TextAlign = ContentAlignment.TopLeft;
			Controls.Add(lText);

			lNext = MakeLabel();
			lNext.TextAlign = ContentAlignment.BottomLeft;
			Controls.Add(lNext);

			lRuby = MakeLabel();
			lRuby.TextAlign = ContentAlignment.BottomLeft;
			Controls.Add(lRuby);

			lTime = MakeLabel();
			lTime.TextAlign = ContentAlignment.MiddleCenter;
			Controls.Add(lTime);

			lScore = MakeLabel();
			lScore.TextAlign = ContentAlignment.TopRight;
			Controls.Add(lScore);

		}

		private void SetEvents()
		{
			Load += (sender, e) =>
				{
					State = ControlState.Loaded;
				};

			Resize += (sender, e) =>
				{
					AdjustSize();
				};


			TypeTimer.Tick += (sender, e) =>
				{
					TimeCount();
				};

			Animation.Tick += (sender, e) =>
				{
					SetColor();

					if (!Animation.IsAnimating && PostTimerAction != null)
					{
						PostTimerAction();
						PostTimerAction = null;
					}
				};
		}

		private void AdjustSize()
		{
			if (lScore == null) return;

			var typeFontSize = Utility.GetFontSize(this, Config.D.TypeFont, Padding, 13, 4);
			var uiFontSize = Utility.GetFontSize(this, Config.D.UIFont, Padding, 18, 6);

			// The layout is in 24ths of the height, with a gap at 19 to 20. At height 480: time
			// 0–80, score 80–160, ruby 160–260, text 260–380, next 400–480.
			lTime.Font = new Font(Config.D.UIFont, uiFontSize);
			lTime.Location = new Point(0, 0);
			lTime.Size = new Size(ClientSize.Width, ClientSize.Height / 6);

			lScore.Font = new Font(Config.D.UIFont, uiFontSize);
			lScore.Location = new Point(0, ClientSize.Height / 6);
			lScore.Size = new Size(ClientSize.Width, ClientSize.Height / 6);

			lRuby.Font = new Font(Config.D.TypeFont, typeFontSize * 5 / 6);
			lRuby.Location = new Point(0, ClientSize.Height * 8 / 24);
			lRuby.Size = new Size(ClientSize.Width, ClientSize.Height * 5 / 24);

			lText.Font = new Font(Config.D.TypeFont, typeFontSize);
			lText.Location = new Point(0, ClientSize.Height * 13 / 24);
			lText.Size = new Size(ClientSize.Width, ClientSize.Height * 6 / 24);

			lNext.Font = new Font(Config.D.TypeFont, typeFontSize * 4 / 6);
			lNext.Location = new Point(0, ClientSize.Height * 20 / 24);
			lNext.Size = new Size(ClientSize.Width, ClientSize.Height * 4 / 24);
		}
		#endregion

		#region update ui
		private void SetColor()
		{
			// The status colour keeps 3/4 of red and green and doubles blue, capped at 255; for
			// example (200,200,100) becomes (150,150,200). Both colours are then blended from
			// BackColor by Animation.Ratio.
			var statusColor = Color.FromArgb(Config.D.TextColor.R * 3 / 4, Config.D.TextColor.G * 3 / 4, Math.Min(Config.D.TextColor.B * 2, 255));
			var fadedTextColor = Utility.InterpolateColor(Config.D.BackColor, Config.D.TextColor, Animation.Ratio);
			var fadedStatusColor = Utility.InterpolateColor(Config.D.BackColor, statusColor, Animation.Ratio);

			lText.ForeColor = fadedTextColor;
			lNext.ForeColor = fadedTextColor;
			lRuby.ForeColor = fadedTextColor;
			lTime.ForeColor = fadedStatusColor;
			lScore.ForeColor = fadedStatusColor;

		}

		private void UpdateSentence()
		{
			lRuby.Text = Sentences[SentenceIndex].TypeNow;
			lScore.Text = String.Format(
				"文字数:{0} 最高記録:{1} ミス:{2}",
				CharCount,
				Config.D.GetCurrentHiScoreChar(),
				MissCount);
		}

		private void UpdateStatus()
		{
			lTime.Text = String.Format("残り {0} 秒", TypeTime);
		}

		/// <summary>
		/// listから新しい文章を取ってくる
		/// </summary>
		private void SetNewSentence()
		{
			var item = CurrentDrill.GetNewItem();
			// lNext shows the drill's preview of the following item.
			Sentences[SentenceIndex].Regist(item.Ruby, item.Text);
			lText.Text = Sentences[SentenceIndex].Text;
			lNext.Text = CurrentDrill.NextText;
			UpdateSentence();
		}
		#endregion

		#region 入力制御
		protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
		{
			// Alt combinations go straight to base so system and menu shortcuts keep working.
			if ((ModifierKeys & Keys.Alt) == Keys.Alt)
			{
				return base.ProcessCmdKey(ref msg, keyData);
			}

			{
				if (State == ControlState.Finished)
				{
					if (keyData == Keys.Return
						|| keyData == Keys.Escape)
					{
						// The key still goes on to base after starting the fade-out.
						PostTimerAction = () =>
							{
								Finished(this, new SelectedEventArgs(0, ""));
							};
						Animation.StartDecrease(DT_NORMAL, 10);
					}
					return base.ProcessCmdKey(ref msg, keyData);
				}

				if (State != ControlState.Typing)
				{
					return base.ProcessCmdKey(ref msg, keyData);
				}

				// The timer stops at once so TimeCount cannot end the round during the fade-out;
				// returning true consumes the key.
				if (keyData == Keys.Escape)
				{
					TypeTimer.Enabled = false;
					PostTimerAction = () =>
						{
							Finished(this, SelectedEventArgs.Escaped);
						};
					Animation.StartDecrease(DT_NORMAL, 10);
					return true;
				}

				// Strips the modifier flags so a bare Shift or Ctrl press is passed on and not
				// counted as a keystroke.
				var compKeys = keyData
					& ~Keys.Shift
					& ~Keys.Control
					& ~Keys.Alt;

				if (compKeys == Keys.ShiftKey || compKeys == Keys.ControlKey)
				{
					return base.ProcessCmdKey(ref msg, keyData);
				}

				// Counts every checked key, misses included.
				TypeCount++;
				var r = Sentences[SentenceIndex].Check(keyData);

				switch (r)
				{
				case TypeResult.Continue:
					// 続行
					UpdateSentence();
					break;

				case TypeResult.EndChunk:
					// 次へ
					CharCount += Sentences[SentenceIndex].LastChunkText.Length;
					UpdateSentence();
					break;

				case TypeResult.FinishAll:
					// 次の問題
					CharCount += Sentences[SentenceIndex].LastChunkText.Length;
					// The last chunk is counted before the next item replaces the sentence.
					SetNewSentence();
					break;

				case TypeResult.Miss:
					// 失敗
					MissCount++;
					UpdateSentence();
					break;

				}

			}
			return base.ProcessCmdKey(ref msg, keyData);
		}
		#endregion

		#region タイマー
		/// <summary>
		/// 制限時間のカウント
		/// </summary>
		private void TimeCount()
		{
			TypeTime--;
			UpdateStatus();
			// Ending sets Finished and stops the timer. AddScore returning true shows the
			// new-record message in place of the countdown.
			if (TypeTime <= 0)
			{
				State = ControlState.Finished;
				TypeTimer.Enabled = false;
				if (Config.D.AddScore(CharCount, MissCount))
				{
					lTime.Text = "新記録おめでとうございます！";
				}
				else
				{
					lTime.Text = "おつかれさまでした。";
				}
			}
		}
		#endregion

	}
}
