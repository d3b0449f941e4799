/*
 * Builds the refill review page in code from store, contact, prescription and pickup sections,
 * plus Submit and Cancel buttons. Each section is a grid whose tap calls its own handler. Labels
 * and visibility are bound to the binding context, so which prescription list shows depends on
 * IsAutoRefillEnabled or IsAutoRefillDisabled.
 */
using System;
using Newtonsoft.Json;
using TorvaNia.Base;
using TorvaNia.Base.Models;
using TorvaNia.Base.UIControls;
using TorvaNia.Base.Views;
using TorvaNia.Base.i18n;
using Xamarin.Forms;

namespace TorvaNia.Base.Views {
	public partial class RefillReview : BasePage {
		StackLayout InfoView;
		ListView RxNumberList;
		ListView RxNumberList2;
		StackLayout ButtonsView;

		public RefillReview() {
			InitializeComponent();
		}

		/// <summary>
		/// Rows of the Rx number list when autofill can be asked for.
		/// </summary>
		private static object LoadRxNumberTemplate() {
			return new AutofillRxCell();
		}

		/// <summary>
		/// Rows of the Rx number list without autofill.
		/// </summary>
		private static object LoadRxNumberTemplate2() {
			return new RxCell();
		}

		private void InitializeComponent() {
			var storeConverter = new RefillReviewConverter.StoreToStringConverter();
			var contactConverter = new RefillReviewConverter.ContactToStringConverter();
			Resources = new ResourceDictionary {
				{ "storeConverter", storeConverter },
				{ "contactConverter", contactConverter }
			};

			var rootLayout = new StackLayout {
				VerticalOptions = LayoutOptions.Fill,
				HorizontalOptions = LayoutOptions.Fill,
				Style = FindResource<Style>("FormView"),
				Spacing = 20
			};

			var titleLayout = new StackLayout {
				VerticalOptions = LayoutOptions.Start,
				HorizontalOptions = LayoutOptions.Fill,
				Children = {
					new Label {
						Text = "Confirm your information",
						Style = FindResource<Style>("BaseLabel")
					}
				}
			};
			rootLayout.Children.Add(titleLayout);

			// Store section
			var storeGrid = CreateSectionGrid(StoreReview_Clicked);
			storeGrid.Padding = new Thickness(10);
			storeGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

			var storeInfo = new StackLayout {
				HorizontalOptions = LayoutOptions.Fill,
				VerticalOptions = LayoutOptions.StartAndExpand,
				BackgroundColor = FindResource<Color>("FormBackgroundColor")
			};
			storeInfo.Children.Add(new StackLayout {
				HorizontalOptions = LayoutOptions.Fill,
				VerticalOptions = LayoutOptions.StartAndExpand,
				BackgroundColor = FindResource<Color>("FormBackgroundColor"),
				Children = {
					new Label {
						Text = Localize("RefillReview_StoreLabel"),
						Style = FindResource<Style>("HeaderStyle")
					}
				}
			});
			var storeLabel = new Label { Style = FindResource<Style>("BaseLabel") };
			storeLabel.SetBinding(Label.TextProperty, new Binding("Data.SelectedStore", converter: storeConverter));
			storeInfo.Children.Add(new StackLayout {
				VerticalOptions = LayoutOptions.CenterAndExpand,
				HorizontalOptions = LayoutOptions.StartAndExpand,
				Children = { storeLabel }
			});
			storeGrid.Children.Add(storeInfo, 0, 0);
			storeGrid.Children.Add(CreateEditButtonView(), 1, 0);

			// Contact section
			var contactGrid = CreateSectionGrid(ContactInfoReview_Clicked);
			contactGrid.Padding = new Thickness(10);
			contactGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

			var contactInfo = new StackLayout {
				HorizontalOptions = LayoutOptions.Fill,
				VerticalOptions = LayoutOptions.StartAndExpand,
				BackgroundColor = FindResource<Color>("FormBackgroundColor")
			};
			var contactHeader = new Label { Style = FindResource<Style>("HeaderStyle") };
			contactHeader.SetBinding(Label.TextProperty, "ContactLabel");
			contactInfo.Children.Add(new StackLayout {
				HorizontalOptions = LayoutOptions.Fill,
				VerticalOptions = LayoutOptions.StartAndExpand,
				BackgroundColor = FindResource<Color>("FormBackgroundColor"),
				Children = { contactHeader }
			});
			var contactLabel = new Label { Style = FindResource<Style>("BaseLabel") };
			contactLabel.SetBinding(Label.TextProperty, new Binding("Data.Contact", converter: contactConverter));
			contactInfo.Children.Add(new StackLayout {
				VerticalOptions = LayoutOptions.CenterAndExpand,
				HorizontalOptions = LayoutOptions.StartAndExpand,
				Spacing = 0,
				Children = { contactLabel }
			});
			contactGrid.Children.Add(contactInfo, 0, 0);
			var contactEditView = CreateEditButtonView();
			contactEditView.Margin = new Thickness(0, 0, 0, 20);
			contactGrid.Children.Add(contactEditView, 1, 0);

			// Prescription section
			var rxSection = new StackLayout {
				HorizontalOptions = LayoutOptions.Fill,
				VerticalOptions = LayoutOptions.Fill,
				BackgroundColor = FindResource<Color>("FormBackgroundColor"),
				Spacing = 0
			};
			rxSection.SetBinding(VisualElement.IsVisibleProperty, "Data.RxNumbers");
			rxSection.Children.Add(new StackLayout {
				Padding = new Thickness(10, 10, 10, 0),
				HorizontalOptions = LayoutOptions.Fill,
				VerticalOptions = LayoutOptions.Fill,
				BackgroundColor = FindResource<Color>("FormBackgroundColor"),
				Children = {
					new Label {
						Text = Localize("RefillReview_RxLabel"),
						Style = FindResource<Style>("HeaderStyle")
					}
				}
			});

			var rxGrid = CreateSectionGrid(RxReview_Clicked);
			rxGrid.RowDefinitions.Add(new RowDefinition { Height = 15 });
			rxGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
			rxGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

			var autofillLayout = new StackLayout {
				Orientation = StackOrientation.Vertical,
				BackgroundColor = FindResource<Color>("FormBackgroundColor"),
				Padding = new Thickness(0, 0),
				Children = {
					new Label {
						Text = Localize("Label_Autofill"),
						HorizontalOptions = LayoutOptions.EndAndExpand,
						VerticalOptions = LayoutOptions.End,
						Style = FindResource<Style>("RefillReviewAutofillLabelStyle")
					}
				}
			};
			autofillLayout.SetBinding(VisualElement.IsVisibleProperty, "IsAutoRefillEnabled");
			rxGrid.Children.Add(autofillLayout, 0, 0);

			RxNumberList = new ListView {
				SeparatorVisibility = SeparatorVisibility.None,
				VerticalOptions = LayoutOptions.FillAndExpand,
				RowHeight = 40,
				ItemTemplate = new DataTemplate(LoadRxNumberTemplate)
			};
			RxNumberList.SetBinding(ItemsView<Cell>.ItemsSourceProperty, "Data.RxNumbers");
			RxNumberList.SetBinding(VisualElement.IsVisibleProperty, "IsAutoRefillEnabled");
			rxGrid.Children.Add(RxNumberList, 0, 1);

			RxNumberList2 = new ListView {
				SeparatorVisibility = SeparatorVisibility.None,
				VerticalOptions = LayoutOptions.FillAndExpand,
				RowHeight = 40,
				ItemTemplate = new DataTemplate(LoadRxNumberTemplate2)
			};
			RxNumberList2.SetBinding(ItemsView<Cell>.ItemsSourceProperty, "DataDupe.RxNumbers");
			RxNumberList2.SetBinding(VisualElement.IsVisibleProperty, "IsAutoRefillDisabled");
			rxGrid.Children.Add(RxNumberList2, 0, 2);

			var rxEditView = CreateEditButtonView();
			rxEditView.Padding = new Thickness(0, 0, 10, 0);
			rxGrid.Children.Add(rxEditView, 1, 0);
			rxSection.Children.Add(rxGrid);

			var autofillInfoSpan = new Span {
				Text = " ⓘ      ",
				Style = FindResource<Style>("RefillReviewAutofillInfoLabelStyle")
			};
			var autofillTap = new TapGestureRecognizer { NumberOfTapsRequired = 1 };
			autofillTap.Tapped += AutofillClicked;
			autofillInfoSpan.GestureRecognizers.Add(autofillTap);

			var requestAutofillLabel = new Label {
				HorizontalOptions = LayoutOptions.Start,
				Style = FindResource<Style>("RequiredLabel"),
				Padding = new Thickness(10, 0, 0, 20),
				FormattedText = new FormattedString {
					Spans = {
						new Span { Text = Localize("Label_RequestAutofill") },
						autofillInfoSpan
					}
				}
			};
			requestAutofillLabel.SetBinding(VisualElement.IsVisibleProperty, "IsAutoRefillEnabled");
			rxSection.Children.Add(requestAutofillLabel);

			// Pickup section
			var pickupGrid = CreateSectionGrid(PickupReview_Clicked);
			pickupGrid.Padding = new Thickness(10);
			pickupGrid.SetBinding(VisualElement.IsVisibleProperty, "DisplayRefillPickupTime");
			pickupGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

			var pickupInfo = new StackLayout {
				HorizontalOptions = LayoutOptions.FillAndExpand,
				VerticalOptions = LayoutOptions.FillAndExpand,
				BackgroundColor = FindResource<Color>("FormBackgroundColor")
			};
			pickupInfo.Children.Add(new StackLayout {
				HorizontalOptions = LayoutOptions.Fill,
				VerticalOptions = LayoutOptions.Fill,
				BackgroundColor = FindResource<Color>("FormBackgroundColor"),
				Children = {
					new Label {
						Text = Localize("RefillReview_PickupLabel"),
						Style = FindResource<Style>("HeaderStyle")
					}
				}
			});
			var pickupLabel = new Label { Style = FindResource<Style>("BaseLabel") };
			pickupLabel.SetBinding(Label.TextProperty, new Binding("Data.PickupTime", stringFormat: "{0:ddd MMM d, h:mm tt}"));
			pickupInfo.Children.Add(new StackLayout {
				VerticalOptions = LayoutOptions.Fill,
				HorizontalOptions = LayoutOptions.Fill,
				Children = { pickupLabel }
			});
			pickupGrid.Children.Add(pickupInfo, 0, 0);
			pickupGrid.Children.Add(CreateEditButtonView(), 1, 0);

			var formLayout = new StackLayout {
				Spacing = 1,
				BackgroundColor = FindResource<Color>("FormSeparatorColor"),
				Children = { storeGrid, contactGrid, rxSection, pickupGrid }
			};

			var frame = new Frame {
				HasShadow = true,
				Padding = new Thickness(10),
				CornerRadius = 0,
				BackgroundColor = FindResource<Color>("FormBackgroundColor"),
				Content = formLayout
			};

			InfoView = new StackLayout {
				VerticalOptions = LayoutOptions.Start,
				HorizontalOptions = LayoutOptions.Fill,
				Children = { frame }
			};
			rootLayout.Children.Add(InfoView);

			// Buttons
			ButtonsView = new StackLayout {
				VerticalOptions = LayoutOptions.EndAndExpand,
				HorizontalOptions = LayoutOptions.Fill,
				Spacing = 10
			};

			var submitButton = new Button {
				Style = FindResource<Style>("ColorButton"),
				Text = Localize("Btn_Submit")
			};
			submitButton.Clicked += Continue_Clicked;
			AutomationProperties.SetName(submitButton, Localize("Btn_Submit"));
			AutomationProperties.SetIsInAccessibleTree(submitButton, true);
			ButtonsView.Children.Add(submitButton);

			var cancelButton = new Button {
				Style = FindResource<Style>("WhiteButton"),
				Text = Localize("Btn_Cancel")
			};
			cancelButton.Clicked += Cancel_Clicked;
			AutomationProperties.SetName(cancelButton, Localize("Btn_Cancel"));
			AutomationProperties.SetIsInAccessibleTree(cancelButton, true);
			ButtonsView.Children.Add(cancelButton);

			rootLayout.Children.Add(ButtonsView);

			MainContent = rootLayout;
		}

		/// <summary>
		/// Column 0 stretches to hold the section content, and column 1 is a fixed 50 units wide
		/// for the edit button view.
		/// </summary>
		private Grid CreateSectionGrid(EventHandler tapped) {
			var grid = new Grid {
				BackgroundColor = FindResource<Color>("FormBackgroundColor"),
				ColumnSpacing = 10,
				ColumnDefinitions = {
					new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) },
					new ColumnDefinition { Width = 50 }
				}
			};
			var tap = new TapGestureRecognizer();
			tap.Tapped += tapped;
			grid.GestureRecognizers.Add(tap);
			return grid;
		}

		private static ContentView CreateEditButtonView() {
			var view = new ContentView();
			view.SetBinding(ContentView.ContentProperty, "EditButtonLayout");
			return view;
		}

		/// <summary>
		/// Looks in the page's own dictionary first, which holds only the two converters, then
		/// falls back to the application's resources.
		/// </summary>
		private T FindResource<T>(string key) {
			if (Resources != null && Resources.TryGetValue(key, out var value)) {
				return (T)value;
			}
			return (T)Application.Current.Resources[key];
		}

		private static string Localize(string key) {
			return (string)new AppText { Text = key }.ProvideValue(null);
		}
	}
}
