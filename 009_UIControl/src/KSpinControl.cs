/*
 * Implements a numeric spinner whose template must supply a TextBox named PART_TEXT and whose
 * repeat buttons can issue the class commands. Value is a decimal dependency property, coerced
 * into Minimum..Maximum and rounded to DecimalPlaces before any change callback runs; each change
 * refreshes the read-only FormattedValue string and raises the bubbling ValueChanged routed event.
 * Static Increase, Decrease and Enter routed commands are created and bound to the class once in
 * the static constructor, with arrow keys mapped to step up and down. Enter parses the text box
 * contents, and the text box background shows the editing state: EditingColor on a key press, the
 * control's Background after a successful parse, and OrangeRed when parsing fails.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Globalization;
using System.Threading;
using System.ComponentModel;
using System.Windows.Media;

namespace UIControl
{
    [TemplatePart(Name = "PART_TEXT", Type = typeof(TextBox))]
    [TemplatePart(Name = "PART_REPEATDOWN", Type = typeof(RepeatButton))]
    [TemplatePart(Name = "PART_REPEATUP", Type = typeof(RepeatButton))]
    public class KSpinControl : Control
    {
        /// <summary>
        /// Специальная кисть для редактирования
        /// </summary>
        public Brush EditingColor
        {
            get { return (Brush)GetValue(EditingColorProperty); }
            set { SetValue(EditingColorProperty, value); }
        }

        /// <summary>
        /// The default Aqua brush is a single metadata instance shared by every control that leaves
        /// EditingColor unset.
        /// </summary>
        public static DependencyProperty EditingColorProperty =
            DependencyProperty.Register("EditingColor", typeof(Brush), typeof(KSpinControl),
                    new FrameworkPropertyMetadata(new SolidColorBrush(System.Windows.Media.Colors.Aqua)));

        /// <summary>
        /// Displays the value of the numeral control using the current number of decimal places
        /// The value is formatted using a Fixed-Point format specifier
        /// </summary>
        public string FormattedValue
        {
            get
            {
                return (string)GetValue(FormattedValueProperty);
            }
        }

        /// <summary>
        /// Formats with the fixed-point "f" specifier using a new, culture-independent
        /// NumberFormatInfo, so the separator is always a period: 3.14159 with DecimalPlaces 2
        /// gives "3.14", and with 0 gives "3". A negative DecimalPlaces makes the
        /// NumberDecimalDigits setter throw.
        /// </summary>
        protected void UpdateFormattedValue(decimal newValue)
        {
            NumberFormatInfo numberFormatInfo = new NumberFormatInfo
            {
                NumberDecimalDigits = DecimalPlaces
            };

            string newFormattedValue = newValue.ToString("f", (IFormatProvider)numberFormatInfo);

            SetValue(FormattedValuePropertyKey, newFormattedValue);
        }
        /// <summary>
        /// Read-only registration: only code holding this private key can set FormattedValue. Its
        /// default is the string form of decimal zero, and it changes only when Value changes, so a
        /// new DecimalPlaces takes effect at the next Value change.
        /// </summary>
        private static readonly DependencyPropertyKey FormattedValuePropertyKey = DependencyProperty.RegisterAttachedReadOnly("FormattedValue", typeof(string), typeof(KSpinControl), new PropertyMetadata(new decimal().ToString()));
        private static readonly DependencyProperty FormattedValueProperty = FormattedValuePropertyKey.DependencyProperty;

        #region ValueDP
        /// <summary>
        ///  Gets or sets the numeral value of the numeral control
        /// </summary>
        [Category("SpinnerControl")]
        public decimal Value
        {
            get { return (decimal)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        /// <summary>
        /// WPF runs CoerceValue before OnValueChanged, so change handlers and bindings only ever
        /// see clamped, rounded values; the property binds two-way by default.
        /// </summary>
        private static readonly DependencyProperty ValueProperty = DependencyProperty.Register
            (
                "Value",
                typeof(decimal),
                typeof(KSpinControl),
                new FrameworkPropertyMetadata(new decimal(), FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                new PropertyChangedCallback(OnValueChanged),
                new CoerceValueCallback(CoerceValue))
            );

        private static void OnValueChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            KSpinControl kSpinControl = obj as KSpinControl;

            if (kSpinControl != null)
            {
                decimal newValue = (decimal)args.NewValue;
                decimal oldValue = (decimal)args.OldValue;

                // The text is refreshed before the routed event is raised, so ValueChanged
                // handlers already read the new FormattedValue.
                kSpinControl.UpdateFormattedValue(newValue);

                RoutedPropertyChangedEventArgs<decimal> newEventArgs = new RoutedPropertyChangedEventArgs<decimal>(oldValue, newValue, ValueChangedEvent);
                kSpinControl.OnValueChanged(newEventArgs);
            }
        }

        /// <summary>
        /// An override that skips the base call stops ValueChanged from being raised.
        /// </summary>
        protected virtual void OnValueChanged(RoutedPropertyChangedEventArgs<decimal> e)
        {
            RaiseEvent(e);
        }

        private static decimal LimitValueByBounds(decimal newValue, KSpinControl control)
        {
            // Clamps to Maximum first, then to Minimum, so if Minimum is greater than Maximum the
            // result is Minimum. With 0..100, 123.456 becomes 100.
            newValue = Math.Max(control.Minimum, Math.Min(control.Maximum, newValue));
            // decimal.Round defaults to banker's rounding: with DecimalPlaces 0, 2.5 becomes 2 and
            // 3.5 becomes 4. DecimalPlaces must be 0..28 or Round throws.
            newValue = decimal.Round(newValue, control.DecimalPlaces);
            return newValue;
        }

        private static object CoerceValue(DependencyObject obj, object value)
        {
            decimal newValue = (decimal)value;
            KSpinControl kSpinControl = obj as KSpinControl;

            // When the object is not a KSpinControl, the value passes through unchanged.
            if (kSpinControl != null)
            {
                newValue = LimitValueByBounds(newValue, kSpinControl);
            }

            return newValue;
        }
        #endregion

        #region MinimumValueDP
        /// <summary>
        /// Gets or sets the minimum value of the numeral control
        /// </summary>
        [Category("SpinnerControl")]
        public decimal Minimum
        {
            get { return (decimal)GetValue(MinimumValueProperty); }
            set { SetValue(MinimumValueProperty, value); }
        }

        /// <summary>
        /// Changing Minimum, Maximum or DecimalPlaces does not re-coerce the current Value; the new
        /// bounds apply the next time Value is set.
        /// </summary>
        private static readonly DependencyProperty MinimumValueProperty = DependencyProperty.Register("Minimum", typeof(decimal), typeof(KSpinControl), new PropertyMetadata(new decimal()));
        #endregion

        #region MaximumValueDP
        /// <summary>
        /// Gets or sets the maximum value of the numeral control
        /// </summary>
        [Category("SpinnerControl")]
        public decimal Maximum
        {
            get { return (decimal)GetValue(MaximumValueProperty); }
            set { SetValue(MaximumValueProperty, value); }
        }

        private static readonly DependencyProperty MaximumValueProperty = DependencyProperty.Register("Maximum", typeof(decimal), typeof(KSpinControl), new PropertyMetadata(new decimal(100)));
        #endregion

        #region DecimalPlacesDP
        private const int DefaultDecimalPlaces = 0;
        /// <summary>
        /// Gets or sets the decimal places of precision in the control
        /// </summary>
        [Category("SpinnerControl")]
        public int DecimalPlaces
        {
            get { return (int)GetValue(DecimalPlacesProperty); }
            set { SetValue(DecimalPlacesProperty, value); }
        }

        private static readonly DependencyProperty DecimalPlacesProperty = DependencyProperty.Register("DecimalPlaces", typeof(int), typeof(KSpinControl), new PropertyMetadata(DefaultDecimalPlaces));
        #endregion

        #region ChangeDP
        /// <summary>
        ///  Gets or sets the amount of change between each spin. This is a dependency property.
        /// </summary>
        [Category("SpinnerControl")]
        public decimal Change
        {
            get { return (decimal)GetValue(ChangeProperty); }
            set { SetValue(ChangeProperty, value); }
        }

        private static readonly DependencyProperty ChangeProperty = DependencyProperty.Register("Change", typeof(decimal), typeof(KSpinControl), new PropertyMetadata(new decimal(1)));
        #endregion

        #region DefaultValues
        private static readonly decimal DefaultMinimumValue = new decimal(0);
        private static readonly decimal DefaultMaximumValue = new decimal(100);
        private static readonly decimal DefaultValue = new decimal(0);
        private static readonly decimal DefaultChange = new decimal(1);
        #endregion

        /// <summary>
        /// Stays null until OnApplyTemplate runs, and OnEnter reads it, so Enter needs an applied
        /// template.
        /// </summary>
        private TextBox m_partText;

        public KSpinControl()
        {
        }
        #region ValueChangeEvent
        /// <summary>
        /// Bubbles, so a container can handle ValueChanged from any spinner inside it.
        /// </summary>
        private static readonly RoutedEvent ValueChangedEvent = EventManager.RegisterRoutedEvent("ValueChanged", RoutingStrategy.Bubble, typeof(RoutedPropertyChangedEventHandler<decimal>), typeof(KSpinControl));

        public event RoutedPropertyChangedEventHandler<decimal> ValueChanged
        {
            add { AddHandler(ValueChangedEvent, value); }
            remove { RemoveHandler(ValueChangedEvent, value); }
        }
        #endregion

        #region Commands Related Functionality
        private static RoutedCommand s_enterCommand;
        /// <summary>
        /// The class bindings registered in InitializeCommands hold the command objects created
        /// there, so a command assigned here later has no class binding of its own.
        /// </summary>
        public static RoutedCommand EnterCommand
        {
            get { return s_enterCommand; }
            set { s_enterCommand = value; }
        }
        protected static void OnEnterCommand(object sender, ExecutedRoutedEventArgs e)
        {
            KSpinControl kSpinControl = sender as KSpinControl;

            if (kSpinControl != null)
            {
                kSpinControl.OnEnter();
            }
        }

        protected void OnEnter()
        {
            CultureInfo ciOld = Thread.CurrentThread.CurrentCulture;
            try
            {
                // Commas become periods so input such as "1,5" parses as 1.5; a value typed with a
                // thousands separator, such as "1,000.5", becomes "1.000.5" and fails.
                var sCorrectFormat = m_partText.Text.Replace(',', '.');

                // The previous culture is captured above and restored in the finally block, even
                // if parsing or setting Value throws.
                Thread.CurrentThread.CurrentCulture = System.Globalization.CultureInfo.InvariantCulture;
             
                decimal valueRetrieveFromInput = new decimal();
                // NumberStyles.Any also accepts surrounding whitespace, signs, currency symbols
                // and exponents in the invariant format.
                if (decimal.TryParse(sCorrectFormat, System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture.NumberFormat, out valueRetrieveFromInput))
                {
                    // Success removes the editing tint set in KeyDown; the parsed number is
                    // clamped and rounded here and coerced again by the Value property.
                    m_partText.Background = Background;
                    Value = LimitValueByBounds(valueRetrieveFromInput, this);
                }
                else
                {
                    // On failure Value is left unchanged and only the background marks the text as
                    // invalid.
                    m_partText.Background = new SolidColorBrush(System.Windows.Media.Colors.OrangeRed);
                }
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = ciOld;
            }
        }
        private static RoutedCommand s_increaseCommand;
        public static RoutedCommand IncreaseCommand
        {
            get { return s_increaseCommand; }
            set { s_increaseCommand = value; }
        }
        protected static void OnIncreaseCommand(object sender, ExecutedRoutedEventArgs e)
        {
            KSpinControl kSpinControl = sender as KSpinControl;

            if (kSpinControl != null)
            {
                kSpinControl.OnIncrease();
            }
        }

        protected void OnIncrease()
        {
            // Steps stay inside bounds: with Value 99.5, Change 1 and Maximum 100, the result is
            // 100, and further increases keep it there.
            Value = LimitValueByBounds(Value + Change, this);
        }
        private static RoutedCommand s_decreaseCommand;
        public static RoutedCommand DecreaseCommand
        { 
            get { return s_decreaseCommand; }
            set { s_decreaseCommand = value; }
        }
        

        protected static void OnDecreaseCommand(object sender, ExecutedRoutedEventArgs e)
        {
            KSpinControl kSpinControl = sender as KSpinControl;

            if (kSpinControl != null)
            {
                kSpinControl.OnDecrease();
            }
        }

        protected void OnDecrease()
        {
            // Same clamping downward: at Minimum, a decrease leaves Value unchanged.
            Value = LimitValueByBounds(Value - Change, this);
        }

        /// <summary>
        /// Runs once from the static constructor; the class command bindings route Executed to the
        /// static handlers, which forward to the instance that received the command.
        /// </summary>
        private static void InitializeCommands()
        {
            IncreaseCommand = new RoutedCommand("IncreaseCommand", typeof(KSpinControl));
            DecreaseCommand = new RoutedCommand("DecreaseCommand", typeof(KSpinControl));
            EnterCommand = new RoutedCommand("EnterCommand", typeof(KSpinControl));

            CommandManager.RegisterClassCommandBinding(typeof(KSpinControl), new CommandBinding(IncreaseCommand, new ExecutedRoutedEventHandler(OnIncreaseCommand)));
            CommandManager.RegisterClassCommandBinding(typeof(KSpinControl), new CommandBinding(DecreaseCommand, new ExecutedRoutedEventHandler(OnDecreaseCommand)));
            CommandManager.RegisterClassCommandBinding(typeof(KSpinControl), new CommandBinding(EnterCommand, new ExecutedRoutedEventHandler(OnEnterCommand)));

            // Up and Right increase, and Down and Left decrease, for any KSpinControl with
            // keyboard focus inside it; Enter has no class key gesture here.
            CommandManager.RegisterClassInputBinding(typeof(KSpinControl), new InputBinding(IncreaseCommand, new KeyGesture(Key.Up)));
            CommandManager.RegisterClassInputBinding(typeof(KSpinControl), new InputBinding(IncreaseCommand, new KeyGesture(Key.Right)));
            CommandManager.RegisterClassInputBinding(typeof(KSpinControl), new InputBinding(DecreaseCommand, new KeyGesture(Key.Down)));
            CommandManager.RegisterClassInputBinding(typeof(KSpinControl), new InputBinding(DecreaseCommand, new KeyGesture(Key.Left)));
        }
        #endregion

        static KSpinControl()
        {
            InitializeCommands();

            // Makes WPF look up a style keyed by this type, which is where the template with
            // PART_TEXT comes from.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(KSpinControl), new FrameworkPropertyMetadata(typeof(KSpinControl)));
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // Handlers are removed from the previous text box before a new template part is found,
            // so re-applying a template does not subscribe twice.
            if (m_partText != null)
            {
                m_partText.TextChanged -= m_partText_TextChanged;
                m_partText.KeyDown -= m_partText_KeyDown;
                m_partText.MouseDoubleClick -= m_partText_MouseDoubleClick;
            }

            // If the template lacks a TextBox named PART_TEXT this is null, and the subscriptions
            // below throw NullReferenceException.
            m_partText = Template.FindName("PART_TEXT", this) as TextBox;

            m_partText.TextChanged += m_partText_TextChanged;
            m_partText.KeyDown += m_partText_KeyDown;
            m_partText.MouseDoubleClick += m_partText_MouseDoubleClick;

            // Update the visual value of this control
            BindingExpression valueBinding = GetBindingExpression(ValueProperty);

            // Pushes the bound source value into Value again so the new template shows it; without
            // a binding nothing is refreshed.
            if (valueBinding != null)
            {
                valueBinding.UpdateTarget();
            }
        }

        private void m_partText_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // Двойной щелчок выделяет весь текст в текстбоксе, отправившем событие.
            var control = sender as TextBox;
            if (control != null)
                control.SelectAll();
        }

        private void m_partText_KeyDown(object sender, KeyEventArgs e)
        {
            // Any key press, Enter included, tints the box with EditingColor until a successful
            // parse restores Background.
            m_partText.Background = EditingColor;
        }

        private void m_partText_TextChanged(object sender, TextChangedEventArgs e)
        {
        }
    }
}
