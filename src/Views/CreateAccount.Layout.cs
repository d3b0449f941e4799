/*
 * Builds the account-creation screen in code and sets it as MainContent. Text fields bind two-way
 * or default to Data.* paths, while labels come from localization keys.
 */
using TorvaNia.Base.i18n;
using TorvaNia.Base.Services;
using TorvaNia.Base.UIControls;
using Xamarin.Forms;
namespace TorvaNia.Base.Views
{
	public partial class CreateAccount : BasePage
	{
		StackLayout TopView;
		TextBox FirstName;
		TextBox LastName;
		TextBox Dob;
		TextBox RxNumber;
		TextBox Email;
		TextBox Username;
		TextBox Password;
		TextBox PasswordConfirm;
		Label PasswordInstructions;
		StackLayout ButtonsView;
		UIControls.CheckBox TermsOfUse;
		Button CreateAccountButton;

		private void InitializeComponent()
		{
			var root = new StackLayout
			{
				VerticalOptions = LayoutOptions.FillAndExpand,
				HorizontalOptions = LayoutOptions.FillAndExpand,
				Style = Resource<Style>("FormView")
			};

			TopView = new StackLayout
			{
				VerticalOptions = LayoutOptions.StartAndExpand,
				HorizontalOptions = LayoutOptions.FillAndExpand,
				Padding = new Thickness(0),
				Spacing = 0
			};

			TopView.Children.Add(new Label
			{
				Text = Localize("CreateAccount_Instruction"),
				Style = Resource<Style>("BaseLabel")
			});
			TopView.Children.Add(new Label
			{
				Text = Localize("Required_Fields_Label"),
				Margin = new Thickness(0, 30, 0, 0),
				Style = Resource<Style>("RequiredLabel")
			});
			TopView.Children.Add(new Label
			{
				Text = Localize("CreateAccount_Header2"),
				TextColor = Resource<Color>("MainColor1"),
				FontAttributes = FontAttributes.Bold,
				Margin = new Thickness(0, 10, 0, 0),
				Style = Resource<Style>("BaseLabel")
			});

			var personalForm = new StackLayout
			{
				Spacing = 1,
				BackgroundColor = Resource<Color>("FormSeparatorColor")
			};

			FirstName = CreateTextBox("Data.FirstName", BindingMode.TwoWay, "Label_FirstName");
			FirstName.SetValue(TextBox.IsNameProperty, true);
			FirstName.SetValue(TextBox.TopMarginProperty, 0d);
			personalForm.Children.Add(FirstName);

			LastName = CreateTextBox("Data.LastName", BindingMode.TwoWay, "Label_LastName");
			LastName.SetValue(TextBox.IsNameProperty, true);
			personalForm.Children.Add(LastName);

			Dob = CreateTextBox("Data.Dob", BindingMode.TwoWay, "Label_Birthdate");
			Dob.SetValue(TextBox.IsDateProperty, true);
			Dob.SetValue(TextBox.KeyboardTypeProperty, Keyboard.Numeric);
			Dob.SetValue(TextBox.PlaceHolderProperty, "mm/dd/yyyy");
			personalForm.Children.Add(Dob);

			RxNumber = CreateTextBox("Data.RxNumber", BindingMode.TwoWay, "Label_RxNumber");
			RxNumber.SetValue(TextBox.KeyboardTypeProperty, Keyboard.Numeric);
			personalForm.Children.Add(RxNumber);

			Email = CreateTextBox("Data.Email", BindingMode.TwoWay, "Label_Email");
			Email.SetValue(TextBox.KeyboardTypeProperty, Keyboard.Email);
			personalForm.Children.Add(Email);

			personalForm.Children.Add(new BoxView
			{
				HeightRequest = 1,
				BackgroundColor = Resource<Color>("FormBackgroundColor")
			});
			TopView.Children.Add(personalForm);

			TopView.Children.Add(new Label
			{
				Text = Localize("CreateAccount_SelectStoreHeader"),
				TextColor = Resource<Color>("MainColor1"),
				FontAttributes = FontAttributes.Bold,
				Margin = new Thickness(0, 30, 0, 0),
				Style = Resource<Style>("BaseLabel")
			});

			var storeView = new StackLayout
			{
				VerticalOptions = LayoutOptions.StartAndExpand,
				HorizontalOptions = LayoutOptions.FillAndExpand,
				Padding = new Thickness(0),
				Spacing = 20
			};
			var selectedStore = new SelectedStoreView();
			selectedStore.SetBinding(SelectedStoreView.StoreProperty, new Binding("Data.SelectedStore"));
			selectedStore.SetBinding(SelectedStoreView.ClickCommandProperty, new Binding("StoreClicked"));
			storeView.Children.Add(selectedStore);
			storeView.Children.Add(new BoxView
			{
				HeightRequest = 1,
				BackgroundColor = Resource<Color>("FormBackgroundColor")
			});
			TopView.Children.Add(storeView);

			TopView.Children.Add(new Label
			{
				Text = Localize("CreateAccount_Header3"),
				TextColor = Resource<Color>("MainColor1"),
				FontAttributes = FontAttributes.Bold,
				Margin = new Thickness(0, 30, 0, 0),
				Style = Resource<Style>("BaseLabel")
			});

			var loginForm = new StackLayout
			{
				Spacing = 1,
				BackgroundColor = Resource<Color>("FormSeparatorColor")
			};

			Username = CreateTextBox("Data.Username", BindingMode.Default, "Label_Username");
			Username.SetValue(TextBox.TopMarginProperty, 0d);
			Username.SetValue(TextBox.KeyboardTypeProperty, Keyboard.Email);
			loginForm.Children.Add(Username);

			Password = CreateTextBox("Data.Password", BindingMode.Default, "Label_Password");
			Password.SetValue(TextBox.IsPasswordProperty, true);
			loginForm.Children.Add(Password);

			PasswordConfirm = CreateTextBox("Data.PasswordConfirm", BindingMode.Default, "Label_PasswordConfirm");
			PasswordConfirm.SetValue(TextBox.IsPasswordProperty, true);
			PasswordConfirm.PlaceHolder = Localize("Label_PasswordConfirmHint");
			loginForm.Children.Add(PasswordConfirm);

			loginForm.Children.Add(new BoxView
			{
				HeightRequest = 10,
				BackgroundColor = Resource<Color>("FormBackgroundColor")
			});
			TopView.Children.Add(loginForm);

			PasswordInstructions = new Label
			{
				BackgroundColor = Resource<Color>("FormBackgroundColor"),
				Style = Resource<Style>("CreateAccountPasswordRestrictions")
			};
			TopView.Children.Add(PasswordInstructions);

			TopView.Children.Add(new BoxView
			{
				HeightRequest = 25,
				BackgroundColor = Resource<Color>("FormBackgroundColor")
			});
			root.Children.Add(TopView);

			ButtonsView = new StackLayout
			{
				VerticalOptions = LayoutOptions.EndAndExpand,
				HorizontalOptions = LayoutOptions.Fill,
				Padding = new Thickness(0),
				Spacing = 10
			};

			var termsGrid = new Grid
			{
				BackgroundColor = Resource<Color>("FormBackgroundColor"),
				VerticalOptions = LayoutOptions.FillAndExpand
			};
			termsGrid.SetBinding(VisualElement.IsVisibleProperty, new Binding("EnabledHealthSMS"));
			termsGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(30) });
			termsGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
			termsGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(50) });

			TermsOfUse = new UIControls.CheckBox();
			TermsOfUse.ValueChanged += OnTermsCheckbox_ValueChanged;
			TermsOfUse.SetBinding(UIControls.CheckBox.CheckedProperty, new Binding("Data.IsAcceptedTOS"));
			AutomationProperties.SetHelpText(TermsOfUse, Localize("AccountTOS_CheckboxLabel"));
			AutomationProperties.SetIsInAccessibleTree(TermsOfUse, true);
			AutomationProperties.SetName(TermsOfUse, Localize("AccountTOS_CheckboxLabel"));
			Grid.SetColumn(TermsOfUse, 0);
			Grid.SetRow(TermsOfUse, 0);
			termsGrid.Children.Add(TermsOfUse);

			var termsLabel = new Label
			{
				HorizontalOptions = LayoutOptions.Start,
				VerticalOptions = LayoutOptions.Center,
				Style = Resource<Style>("CreateAccountTermsOfUseLabel")
			};
			Grid.SetColumn(termsLabel, 1);
			Grid.SetRow(termsLabel, 0);

			var termsText = new FormattedString();
			termsText.Spans.Add(new Span { Text = Localize("AccountTOS_CheckboxLabel") });
			var termsLink = new Span
			{
				Text = Localize("AccountTOS_LinkLabel"),
				TextColor = Resource<Color>("MainColor1")
			};
			var termsTap = new TapGestureRecognizer { NumberOfTapsRequired = 1 };
			termsTap.Tapped += ViewTerms_Clicked;
			termsLink.GestureRecognizers.Add(termsTap);
			termsText.Spans.Add(termsLink);
			termsLabel.FormattedText = termsText;
			termsGrid.Children.Add(termsLabel);
			ButtonsView.Children.Add(termsGrid);

			CreateAccountButton = new Button
			{
				Style = Resource<Style>("ColorButton"),
				Text = Localize("CreateAccount_CreateBtn")
			};
			CreateAccountButton.Clicked += Create_Clicked;
			AutomationProperties.SetName(CreateAccountButton, Localize("CreateAccount_CreateBtn"));
			AutomationProperties.SetIsInAccessibleTree(CreateAccountButton, true);
			ButtonsView.Children.Add(CreateAccountButton);

			var cancelButton = new Button
			{
				Style = Resource<Style>("WhiteButton"),
				Text = Localize("Btn_Cancel")
			};
			cancelButton.Clicked += Cancel_Clicked;
			AutomationProperties.SetName(cancelButton, Localize("Btn_Cancel"));
			AutomationProperties.SetIsInAccessibleTree(cancelButton, true);
			ButtonsView.Children.Add(cancelButton);

			root.Children.Add(ButtonsView);
			MainContent = root;
		}

		/// <summary>
		/// Each field made here is marked required and takes its label width from the bound
		/// LabelWidth.
		/// </summary>
		private TextBox CreateTextBox(string path, BindingMode mode, string labelKey)
		{
			var textBox = new TextBox();
			textBox.SetBinding(TextBox.TextProperty, new Binding(path, mode));
			textBox.LabelText = Localize(labelKey);
			textBox.SetValue(TextBox.IsRequiredProperty, true);
			textBox.LabelTextColor = Resource<Color>("FormTextBoxLabelColor");
			textBox.SetBinding(TextBox.LabelTextWidthProperty, new Binding("LabelWidth"));
			return textBox;
		}

		private static string Localize(string key)
		{
			// Goes through the AppText markup extension with no service provider.
			return (string)new AppText { Text = key }.ProvideValue(null);
		}

		private T Resource<T>(string key)
		{
			// Page resources win, and application resources are the fallback.
			if (Resources != null && Resources.TryGetValue(key, out var value))
				return (T)value;
			return (T)Application.Current.Resources[key];
		}
	}
}
