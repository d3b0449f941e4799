/*
 * A form row made of a Label, an Entry and an optional tappable icon laid out in one horizontal
 * StackLayout. Most bindable properties are copied straight into one of these child views by their
 * change callbacks. Text and the Entry's text are synced both ways: ShowText handles values that
 * come from the binding, and OnEntryTextChanged handles typing. Both pass through Format, which
 * formats phone numbers or dates when IsPhoneNumber or IsDate is set. When formatting changes a
 * value, each handler writes it back and returns, and the change event that follows finishes the
 * sync.
 */
using System.Collections.Generic;
using System.Linq;
using TorvaNia.Base.Extensions;
using Xamarin.Forms;

namespace TorvaNia.Base.UIControls
{
    /// <summary>
    /// A form row: a fixed-width label (LabelText, plus " *" when IsRequired) beside an entry, and
    /// an optional tappable icon on the right.
    /// </summary>
    public class TextBox : ContentView
    {
        /// <summary>
        /// Two-way by default, so a plain {Binding} writes what the user types back to the source.
        /// With IsDate or IsPhoneNumber it holds the formatted text.
        /// </summary>
        public static readonly BindableProperty TextProperty =
            BindableProperty.Create(nameof(Text), typeof(string), typeof(TextBox), null, BindingMode.TwoWay,
                propertyChanged: (bindable, oldValue, newValue) => ((TextBox)bindable).ShowText());

        /// <summary>
        /// Shown on the label through UpdateLabel, which also adds the required marker.
        /// </summary>
        public static readonly BindableProperty LabelTextProperty =
            BindableProperty.Create(nameof(LabelText), typeof(string), typeof(TextBox), "",
                propertyChanged: (bindable, oldValue, newValue) => ((TextBox)bindable).UpdateLabel());

        public static readonly BindableProperty IsRequiredProperty =
            BindableProperty.Create(nameof(IsRequired), typeof(bool), typeof(TextBox), false,
                propertyChanged: (bindable, oldValue, newValue) => ((TextBox)bindable).UpdateLabel());

        /// <summary>
        /// Copied straight onto the label; the default colour is never applied because defaults
        /// raise no callback.
        /// </summary>
        public static readonly BindableProperty LabelTextColorProperty =
            BindableProperty.Create(nameof(LabelTextColor), typeof(Color), typeof(TextBox), Color.Default,
                propertyChanged: (bindable, oldValue, newValue) => ((TextBox)bindable).label.TextColor = (Color)newValue);

        /// <summary>
        /// Space above the row, inside its background; the first row of a form sets 0.
        /// </summary>
        public static readonly BindableProperty TopMarginProperty =
            BindableProperty.Create(nameof(TopMargin), typeof(double), typeof(TextBox), 10d,
                propertyChanged: (bindable, oldValue, newValue) => ((TextBox)bindable).UpdatePadding());

        /// <summary>
        /// The constructor reads the 100 default. Later values reach the label through this
        /// callback.
        /// </summary>
        public static readonly BindableProperty LabelTextWidthProperty =
            BindableProperty.Create(nameof(LabelTextWidth), typeof(double), typeof(TextBox), 100d,
                propertyChanged: (bindable, oldValue, newValue) => ((TextBox)bindable).label.WidthRequest = (double)newValue);

        /// <summary>
        /// Ignored while IsName is true; UpdateKeyboard applies it again once IsName is turned off.
        /// </summary>
        public static readonly BindableProperty KeyboardTypeProperty =
            BindableProperty.Create(nameof(KeyboardType), typeof(Keyboard), typeof(TextBox), Keyboard.Default,
                propertyChanged: (bindable, oldValue, newValue) => ((TextBox)bindable).UpdateKeyboard());

        public static readonly BindableProperty IsPasswordProperty =
            BindableProperty.Create(nameof(IsPassword), typeof(bool), typeof(TextBox), false,
                propertyChanged: (bindable, oldValue, newValue) => ((TextBox)bindable).entry.IsPassword = (bool)newValue);

        /// <summary>
        /// True replaces KeyboardType with a keyboard that capitalises each word.
        /// </summary>
        public static readonly BindableProperty IsNameProperty =
            BindableProperty.Create(nameof(IsName), typeof(bool), typeof(TextBox), false,
                propertyChanged: (bindable, oldValue, newValue) => ((TextBox)bindable).UpdateKeyboard());

        public static readonly BindableProperty IsDateProperty =
            BindableProperty.Create(nameof(IsDate), typeof(bool), typeof(TextBox), false,
                propertyChanged: (bindable, oldValue, newValue) => ((TextBox)bindable).ShowText());

        public static readonly BindableProperty IsPhoneNumberProperty =
            BindableProperty.Create(nameof(IsPhoneNumber), typeof(bool), typeof(TextBox), false,
                propertyChanged: (bindable, oldValue, newValue) => ((TextBox)bindable).ShowText());

        public static readonly BindableProperty PlaceHolderProperty =
            BindableProperty.Create(nameof(PlaceHolder), typeof(string), typeof(TextBox), null,
                propertyChanged: (bindable, oldValue, newValue) => ((TextBox)bindable).entry.Placeholder = (string)newValue);

        public static readonly BindableProperty HasTappedIconProperty =
            BindableProperty.Create(nameof(HasTappedIcon), typeof(bool), typeof(TextBox), false,
                propertyChanged: (bindable, oldValue, newValue) => ((TextBox)bindable).icon.IsVisible = (bool)newValue);

        /// <summary>
        /// Read when the icon is tapped, not copied, so the command can be swapped at any time.
        /// </summary>
        public static readonly BindableProperty IconTapCommandProperty =
            BindableProperty.Create(nameof(IconTapCommand), typeof(Command), typeof(TextBox), null);

        readonly Label label;
        readonly Entry entry;
        readonly Label icon;

        public TextBox()
        {
            // Child views start from the current property values, since bindable-property
            // callbacks are not raised for defaults.
            label = new Label
            {
                WidthRequest = LabelTextWidth,
                VerticalOptions = LayoutOptions.Center,
                LineBreakMode = LineBreakMode.WordWrap
            };

            entry = new Entry
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Center,
                Keyboard = KeyboardType
            };
            // Typing flows back into Text through this handler.
            entry.TextChanged += OnEntryTextChanged;

            // Stays hidden until HasTappedIcon is set to true.
            icon = new Label
            {
                Text = "S",
                VerticalOptions = LayoutOptions.Center,
                Margin = new Thickness(5, 0, 0, 0),
                IsVisible = false
            };
            AutomationProperties.SetName(icon, "scan");
            AutomationProperties.SetIsInAccessibleTree(icon, true);
            var iconTap = new TapGestureRecognizer { NumberOfTapsRequired = 1 };
            iconTap.Tapped += (sender, e) =>
            {
                // The command is fetched at tap time and only runs when it is set and
                // CanExecute(null) allows it.
                var command = IconTapCommand;
                if (command != null && command.CanExecute(null))
                {
                    command.Execute(null);
                }
            };
            icon.GestureRecognizers.Add(iconTap);

            // Application.Current can be null, for example outside a running app. A missing or
            // non-Color resource falls back to white.
            if (Application.Current != null && Application.Current.Resources.TryGetValue("FormBackgroundColor", out object background) && background is Color)
            {
                BackgroundColor = (Color)background;
            }
            else
            {
                BackgroundColor = Color.White;
            }

            // Applies the default TopMargin, which no callback would otherwise apply.
            UpdatePadding();
            Content = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Spacing = 10,
                Children = { label, entry, icon }
            };
        }

        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        public string LabelText
        {
            get { return (string)GetValue(LabelTextProperty); }
            set { SetValue(LabelTextProperty, value); }
        }

        public bool IsRequired
        {
            get { return (bool)GetValue(IsRequiredProperty); }
            set { SetValue(IsRequiredProperty, value); }
        }

        public Color LabelTextColor
        {
            get { return (Color)GetValue(LabelTextColorProperty); }
            set { SetValue(LabelTextColorProperty, value); }
        }

        public double TopMargin
        {
            get { return (double)GetValue(TopMarginProperty); }
            set { SetValue(TopMarginProperty, value); }
        }

        public double LabelTextWidth
        {
            get { return (double)GetValue(LabelTextWidthProperty); }
            set { SetValue(LabelTextWidthProperty, value); }
        }

        public Keyboard KeyboardType
        {
            get { return (Keyboard)GetValue(KeyboardTypeProperty); }
            set { SetValue(KeyboardTypeProperty, value); }
        }

        public bool IsPassword
        {
            get { return (bool)GetValue(IsPasswordProperty); }
            set { SetValue(IsPasswordProperty, value); }
        }

        public bool IsName
        {
            get { return (bool)GetValue(IsNameProperty); }
            set { SetValue(IsNameProperty, value); }
        }

        public bool IsDate
        {
            get { return (bool)GetValue(IsDateProperty); }
            set { SetValue(IsDateProperty, value); }
        }

        public bool IsPhoneNumber
        {
            get { return (bool)GetValue(IsPhoneNumberProperty); }
            set { SetValue(IsPhoneNumberProperty, value); }
        }

        public string PlaceHolder
        {
            get { return (string)GetValue(PlaceHolderProperty); }
            set { SetValue(PlaceHolderProperty, value); }
        }

        public bool HasTappedIcon
        {
            get { return (bool)GetValue(HasTappedIconProperty); }
            set { SetValue(HasTappedIconProperty, value); }
        }

        public Command IconTapCommand
        {
            get { return (Command)GetValue(IconTapCommandProperty); }
            set { SetValue(IconTapCommandProperty, value); }
        }

        void UpdateLabel()
        {
            // For example, LabelText "Name" with IsRequired shows "Name *". A null LabelText with
            // IsRequired shows " *".
            label.Text = IsRequired ? LabelText + " *" : LabelText;
        }

        void UpdatePadding()
        {
            // 10 on each side and TopMargin on top; the bottom is always 0, so the gap between
            // rows comes only from the next row's TopMargin.
            Padding = new Thickness(10, TopMargin, 10, 0);
        }

        void UpdateKeyboard()
        {
            // IsName wins over KeyboardType. Either property's change calls this, so turning
            // IsName off restores KeyboardType.
            entry.Keyboard = IsName ? Keyboard.Create(KeyboardFlags.CapitalizeWord) : KeyboardType;
        }

        /// <summary>
        /// Text to entry. Formatting is idempotent, so writing the formatted text back to Text
        /// comes through here once more and then stops.
        /// </summary>
        void ShowText()
        {
            // For example, binding "0115" into a date box formats to "01/15". That differs, so
            // Text is rewritten and this method runs again with "01/15", which formats to itself
            // and reaches the entry.
            string formatted = Format(Text);
            if (formatted != Text)
            {
                // The return matters: the nested ShowText has already pushed the formatted text to
                // the entry.
                Text = formatted;
                return;
            }
            // Skipped when equal, so the entry does not raise TextChanged for text it already has.
            if (entry.Text != formatted)
            {
                entry.Text = formatted;
            }
        }

        /// <summary>
        /// Entry to Text. Setting Text to the value it already holds raises nothing, so the round
        /// trip through ShowText ends here.
        /// </summary>
        void OnEntryTextChanged(object sender, TextChangedEventArgs e)
        {
            // For example, typing "011" in a date box formats to "01/1". The entry is rewritten
            // and this handler returns. The TextChanged that follows finds the text already
            // formatted and sets Text.
            string formatted = Format(e.NewTextValue);
            if (entry.Text != formatted)
            {
                entry.Text = formatted;
                return;
            }
            // Setting Text calls ShowText, where the text already formats to itself and already
            // matches the entry, so the sync stops.
            Text = formatted;
        }

        string Format(string value)
        {
            // Null and "" are returned unchanged, so clearing the field clears Text.
            if (string.IsNullOrEmpty(value))
            {
                return value;
            }
            // Phone formatting is tested first, so it wins when IsPhoneNumber and IsDate are both
            // true.
            if (IsPhoneNumber)
            {
                return value.ToPhoneNumber();
            }
            if (IsDate)
            {
                return FormatDate(value);
            }
            return value;
        }

        /// <summary>
        /// Keeps digits and slashes; a month or day part longer than two digits spills into the
        /// next part, and the year keeps four digits. "01151990" and "01/151990" both become
        /// "01/15/1990", "1/5/1990" stays as typed, and a DateTime's text "3/4/1980 12:00:00 AM"
        /// becomes "3/4/1980".
        /// </summary>
        static string FormatDate(string value)
        {
            // Letters, spaces and colons are dropped before splitting, so only slashes mark the
            // parts.
            string kept = new string(value.Where(c => char.IsDigit(c) || c == '/').ToArray());
            List<string> parts = kept.Split('/').ToList();
            // Only the month and day parts are split. A spill can lengthen the next part, which
            // the second pass then splits: "123456" becomes "12","3456" and then "12","34","56".
            // Values are not range-checked, so "12/345" becomes "12/34/5".
            for (int i = 0; i < 2 && i < parts.Count; i++)
            {
                if (parts[i].Length > 2)
                {
                    string spill = parts[i].Substring(2);
                    parts[i] = parts[i].Substring(0, 2);
                    if (i + 1 < parts.Count)
                    {
                        parts[i + 1] = spill + parts[i + 1];
                    }
                    else
                    {
                        parts.Add(spill);
                    }
                }
            }
            // The year is cut to four digits and extra digits are discarded.
            if (parts.Count > 2 && parts[2].Length > 4)
            {
                parts[2] = parts[2].Substring(0, 4);
            }
            // Parts after the third are dropped: "1/2/3/4" gives "1/2/3".
            return string.Join("/", parts.Take(3));
        }
    }
}
