/*
 * Shows a fixed number of text rows as a keyboard-driven list that fades in and out. The
 * constructor builds Row labels in a top-down flow layout, coloured with the background so they
 * start invisible. Assigning Items creates a StepSelecter that tracks the top index and
 * highlighted display position, and UpdateDisplay copies the visible window of items into the
 * labels. FadeIn, after Load, starts the timer whose ticks blend text and highlight colours away
 * from the background by the timer's ratio. Return or Escape starts the fade-out, and the tick
 * that ends an animation runs the pending _onFinish, which either focuses the control or raises
 * Selected.
 */
namespace mtype {
    using System;
    using System.Collections.Generic;
    using System.Windows.Forms;
    using System.Drawing;

    public class KeyOperateControl : CentralUserControl {
        public const int LABEL_PADDING_HORIZONTAL = 4;
        public const int LABEL_PADDING_VERTICAL = 2;
        public const int DEFAULT_WIDTH = 20;
        public const int DEFAULT_HEIGHT = 6;

        public const int DT_NORMAL = 30;
        /// <summary>
        /// Combined with DefaultMinimumSize in the constructor; DoResize skips layout while the
        /// client area is smaller than the result.
        /// </summary>
        public readonly Size MIN_SIZABLE = new Size(100, 80);

        /// <summary>
        /// A handler returning true consumes the Return or Escape key: no fade-out starts and
        /// Selected is not raised.
        /// </summary>
        public delegate bool HookEventHandler(object sender, SelectedEventArgs args);

        public event HookEventHandler JustSelected;
        /// <summary>
        /// Starts with an empty handler so the fade-out callbacks can raise it without a null
        /// check.
        /// </summary>
        public event EventHandler<SelectedEventArgs> Selected = delegate { };

        public int Column { get; private set; }
        public int Row { get; private set; }

        public bool CanEscape { get; set; }

        private List<string> _items;
        public List<string> Items {
            get {
                return _items;
            }
            set {
                // Null or empty lists are rejected, and replacement is allowed only while the
                // animation reports IsMin.
                if (value == null || value.Count < 1) {
                    throw new ArgumentException("Items");
                }
                if (!_animation.IsMin) {
                    throw new ApplicationException("Items overwritten");
                }
                // The selecter is rebuilt for each list from its count and Row; key handling,
                // Redraw and SelectedIndex all dereference it, so Items must be assigned first.
                _selecter = new StepSelecter(value.Count, this.Row);
                _items = value;

                UpdateDisplay();
            }
        }
        public int SelectedIndex {
            get {
                return _selecter.SelectedIndex;
            }
        }

        public Padding LabelPadding { get; private set; }

        private StepSelecter _selecter;
        private AnimationTimer _animation;
        /// <summary>
        /// Set by the Load event; FadeIn, Redraw and DoResize do nothing before it.
        /// </summary>
        private bool Loaded;
        /// <summary>
        /// Run by OnAnimation when the current animation ends, then cleared; each Start call is
        /// preceded by setting the callback it should trigger.
        /// </summary>
        private Action _onFinish;

        public KeyOperateControl()
            : this(DEFAULT_WIDTH, DEFAULT_HEIGHT) {
        }
        public KeyOperateControl(int column, int row) {
            this.Column = column;
            this.Row = row;
            this.CanEscape = true;
            this.LabelPadding = new Padding(
                LABEL_PADDING_HORIZONTAL,
                LABEL_PADDING_VERTICAL,
                LABEL_PADDING_HORIZONTAL,
                LABEL_PADDING_VERTICAL
            );

            InitializeComponent();
            
            this.MinimumSize = new Size(
                Math.Max(this.DefaultMinimumSize.Width, MIN_SIZABLE.Width),
                Math.Max(this.DefaultMinimumSize.Height, MIN_SIZABLE.Height)
            );
            // Labels are created once here and stay in the background colour until a fade-in.
            FillLabels();
            HideLabels();
            _animation = new AnimationTimer();
            _animation.Tick += OnAnimation;
            Load += OnLoad;
            Resize += OnResize;
        }
        FlowLayoutPanel MyLayout;
        private void InitializeComponent() {
		    this.MyLayout = new System.Windows.Forms.FlowLayoutPanel();
		    this.SuspendLayout();
            this.MyLayout.Dock = DockStyle.Fill;
            this.MyLayout.FlowDirection = FlowDirection.TopDown;
            this.MyLayout.Margin = new Padding(0);
            this.MyLayout.Padding = new Padding(0);
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
		    this.BackColor = System.Drawing.Color.Black;
		    this.Margin = new System.Windows.Forms.Padding(0);
		    this.Padding = new System.Windows.Forms.Padding(0);
		    this.Dock = System.Windows.Forms.DockStyle.Fill;
		    this.DoubleBuffered = true;
            
            this.Controls.Add(this.MyLayout);
		    this.ResumeLayout(false);
        }
        

        public override void FadeIn(){
            // Sizing runs before the fade-in so fonts fit, and focus is taken only when the
            // fade-in completes.
            if(Loaded)
            {
                DoResize();
                _onFinish = delegate {
                    Focus();
                };
                _animation.StartIncrease(DT_NORMAL, 10);
            }
        }

        public void Redraw() {
            // Applies only when fully shown; while fading, the tick handler sets the colours
            // instead.
            if(Loaded && _animation.IsMax) {
                for(int i = 0; i < this.Labels.Count; ++i) {
                    this.Labels[i].BackColor = 
                        (i == _selecter.DisplayPosition) ? Config.D.SelectColor : Config.D.BackColor;
                }
                DoResize();
            }
        }

        List<Label> Labels;

        private void FillLabels() {
            // The label list is built once; Row must be positive, since DoResize divides the
            // height by it.
            if(Labels != null) { throw new ApplicationException("multiple call:FillLabel"); }
            if(Row <= 0) { throw new ApplicationException("Row is zero"); }
            Labels = new List<Label>();

            for(int i = 0; i < Row; ++i) {
                var l = new Label();
                l.ForeColor = Config.D.BackColor;
                l.BackColor = Config.D.BackColor;
                l.TextAlign = ContentAlignment.MiddleLeft;
                l.Margin = new Padding(0);
                l.Padding = this.LabelPadding;
                Labels.Add(l);
                this.MyLayout.Controls.Add(l);
            }
        }

        private void HideLabels() {
            for(int i = 0; i < Labels.Count; ++i) {
                Labels[i].ForeColor = Config.D.BackColor;
                Labels[i].BackColor = Config.D.BackColor;
            }
        }

        private void UpdateDisplay() {
            for(int i = 0; i < Labels.Count; ++i) {
                // Label i shows item TopIndex + i and rows past the list get empty text. Example:
                // 8 items, Row 6, TopIndex 4 shows items 4 to 7 and then two blank labels.
                int itemIndex = _selecter.TopIndex + i;
                Labels[i].Text = itemIndex < Items.Count ? Items[itemIndex] : "";
                if(_animation.IsMax) {
                    Labels[i].BackColor = (i == _selecter.DisplayPosition) ? Config.D.SelectColor : Config.D.BackColor;
                }
            }
            // Text changes alone do not touch colours, so labels are forced back to the background
            // while faded out.
            if(_animation.IsMin) { HideLabels(); }
        }

        private void DoResize() {
            if(!Loaded) { return; }
            // Layout is skipped while the client area is under MinimumSize.
            if( this.ClientSize.Width < this.MinimumSize.Width
                || this.ClientSize.Height < this.MinimumSize.Height
            ) {
                return;
            }

            // Font size comes from the layout, UI font, padding and the Column by Row grid. Each
            // label spans the full width and an equal share of the height; for example, height 125
            // with Row 6 gives 20-pixel labels, with integer division dropping the remainder.
            float fontSize = Utility.GetFontSize(MyLayout, new FontFamily(Config.D.UIFont), LabelPadding, Column, Row);
            Size labelSize = new Size(this.ClientSize.Width, this.ClientSize.Height / Row);
            Labels.ForEach(l => {
                l.Font = new Font(Config.D.UIFont, fontSize);
                l.Size = labelSize;
            });
        }

        protected override bool ProcessCmdKey(ref System.Windows.Forms.Message msg, System.Windows.Forms.Keys keyData) {
            // Keys are handled only while no animation runs; otherwise, and for any other key, the
            // base class handles them.
            if(!_animation.IsAnimating) {
                if(keyData == Keys.Up) {
                    _selecter.GoBack();
                    UpdateDisplay();
                    return true;
                }
                else if(keyData == Keys.Down) {
                    _selecter.GoNext();
                    UpdateDisplay();
                    return true;
                }
                else if(keyData == Keys.Return) {
                    // The args are captured now, so the index and text raised after the fade-out
                    // are those at the moment Return was pressed.
                    var e = new SelectedEventArgs(SelectedIndex, Items[SelectedIndex]);
                    if(JustSelected != null && JustSelected(this, e)) { return true; }
                    _onFinish = delegate {
                        Selected(this, e);
                    };
                    _animation.StartDecrease(DT_NORMAL, 10);
                    return true;
                }
                else if(keyData == Keys.Escape) {
                    // When CanEscape is false, Escape falls through to the base handler.
                    if(this.CanEscape) {
                        if(JustSelected != null && JustSelected(this, SelectedEventArgs.Escaped)) { return true; }
                        // Unlike Return, Escape blanks the labels at once before starting its
                        // fade-out.
                        HideLabels();
                        _onFinish = delegate { 
                            Selected(this, SelectedEventArgs.Escaped);
                        };
                        _animation.StartDecrease(DT_NORMAL, 100);
                        return true;
                    }
                }
            }
            return base.ProcessCmdKey(ref msg, keyData);
        }

        private void OnLoad(object sender, EventArgs e) {
            Loaded = true;
        }

        private void OnResize(object sender, EventArgs e) {
            DoResize();
        }

        private void OnAnimation(object sender, EventArgs e) {
            // The ratio blends from BackColor toward the text and selection colours; only the
            // selected row's background changes.
            Color tc = Utility.InterpolateColor(Config.D.BackColor, Config.D.TextColor, _animation.Ratio);
            Color sc = Utility.InterpolateColor(Config.D.BackColor, Config.D.SelectColor, _animation.Ratio);
            for(int i = 0; i < Labels.Count; ++i) {
                Labels[i].ForeColor = tc;
                if(i == _selecter.DisplayPosition) {
                    Labels[i].BackColor = sc;
                }
            }
            // The callback fires on the first tick after the animation stops and is cleared so it
            // runs once.
            if(!_animation.IsAnimating && _onFinish != null) {
                _onFinish();
                _onFinish = null;
            }
        }
    }
}
