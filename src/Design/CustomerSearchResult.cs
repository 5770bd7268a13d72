/*
 * Shows one customer in a list: name and address on the left, and on the right a distance with up
 * to three flag icons under it. The six bindable properties take their values from bindings set by
 * the list's item template. OnBindingContextChanged copies those values into the labels and into
 * each icon's visibility. The values are read only at that moment, so a property changed later
 * does not reach the displayed controls.
 */
using Xamarin.Forms;

namespace TelveLix.Design {
    public class CustomerSearchResult : ViewCell {
        /// <summary>
        /// The first argument is the name that bindings and change notifications use, so
        /// BHawksProperty is known as "IsBlackhawks", TenzingProperty as "IsTenzing" and
        /// NewProperty as "IsNew". The strings default to null and the flags to false.
        /// </summary>
        public static readonly BindableProperty NameProperty = BindableProperty.Create("Name", typeof(string), typeof(CustomerSearchResult), default(string), BindingMode.TwoWay);
        public static readonly BindableProperty AddressProperty = BindableProperty.Create("Address", typeof(string), typeof(CustomerSearchResult), default(string), BindingMode.TwoWay);
        public static readonly BindableProperty DistanceProperty = BindableProperty.Create("Distance", typeof(string), typeof(CustomerSearchResult), default(string), BindingMode.TwoWay);
        public static readonly BindableProperty BHawksProperty = BindableProperty.Create("IsBlackhawks", typeof(bool), typeof(CustomerSearchResult), false, BindingMode.TwoWay);
        public static readonly BindableProperty TenzingProperty = BindableProperty.Create("IsTenzing", typeof(bool), typeof(CustomerSearchResult), false, BindingMode.TwoWay);
        public static readonly BindableProperty NewProperty = BindableProperty.Create("IsNew", typeof(bool), typeof(CustomerSearchResult), false, BindingMode.TwoWay);

        /// <summary>
        /// The tree built in the constructor is cellWrapper, then horizontalLayout. Inside that sit
        /// customerLayout (name over address) and detailLayout (distance over iconLayout with the
        /// three images).
        /// </summary>
        StackLayout cellWrapper = new StackLayout();
        StackLayout horizontalLayout = new StackLayout();
        StackLayout customerLayout = new StackLayout();
        StackLayout detailLayout = new StackLayout();
        StackLayout iconLayout = new StackLayout();
        Label CustName = new Label();
        Label CustAddress = new Label();
        Label CustDistance = new Label();
        Image imgBHawks = new Image();
        Image imgTenzing = new Image();
        Image imgNew = new Image();

        public string Name {
            get { return (string)GetValue(NameProperty); }
            set { SetValue(NameProperty, value); }
        }

        public string Address {
            get { return (string)GetValue(AddressProperty); }
            set { SetValue(AddressProperty, value); }
        }

        public string Distance {
            get { return (string)GetValue(DistanceProperty); }
            set { SetValue(DistanceProperty, value); }
        }

        public bool IsBlackhawks {
            get { return (bool)GetValue(BHawksProperty); }
            set { SetValue(BHawksProperty, value); }
        }

        public bool IsTenzing {
            get { return (bool)GetValue(TenzingProperty); }
            set { SetValue(TenzingProperty, value); }
        }

        public bool IsNew {
            get { return (bool)GetValue(NewProperty); }
            set { SetValue(NewProperty, value); }
        }


        public CustomerSearchResult() {
            cellWrapper.BackgroundColor = Color.FromHex("#DCD7CA");
            cellWrapper.Padding = new Thickness(5, 5, 5, 5);

            horizontalLayout.Orientation = StackOrientation.Horizontal;
            customerLayout.Orientation = StackOrientation.Vertical;

            detailLayout.Orientation = StackOrientation.Vertical;
            // EndAndExpand lets this column take the row's leftover width and sit against the
            // right edge, after the customer column.
            detailLayout.HorizontalOptions = LayoutOptions.EndAndExpand;
            detailLayout.Padding = new Thickness(0);

            iconLayout.Orientation = StackOrientation.Horizontal;
            iconLayout.HorizontalOptions = LayoutOptions.EndAndExpand;
            iconLayout.VerticalOptions = LayoutOptions.StartAndExpand;
            iconLayout.Padding = new Thickness(0);

            // Right- and top-aligned so the distance lines up with the customer name at the top of
            // the row.
            CustDistance.HorizontalTextAlignment = TextAlignment.End;
            CustDistance.VerticalOptions = LayoutOptions.Start;
            CustDistance.VerticalTextAlignment = TextAlignment.Start;
            CustDistance.Margin = new Thickness(0);

            // Android uses 12; iOS and every other platform use 14.
            switch (Device.RuntimePlatform) {
                case Device.iOS:
                    CustDistance.FontSize = 14;
                    break;
                case Device.Android:
                    CustDistance.FontSize = 12;
                    break;
                default:
                    CustDistance.FontSize = 14;
                    break;
            }
            CustDistance.TextColor = Color.Black;

            CustName.TextColor = Color.FromHex("#CC3333");
            CustName.VerticalOptions = LayoutOptions.Start;

            CustAddress.TextColor = Color.FromHex("#666666");
            CustAddress.FontSize = 10;
            CustAddress.VerticalOptions = LayoutOptions.Start;
            // The negative top margin of 5 pulls the small address text up under the name.
            CustAddress.Margin = new Thickness(0, -5, 0, 0);

            // Each icon gets a negative top margin of 10, which pulls it up toward the distance
            // label above.
            imgBHawks.VerticalOptions = LayoutOptions.StartAndExpand;
            imgBHawks.Margin = new Thickness(0, -10, 0, 0);
            imgBHawks.Source = "newblackhawksicon.png";

            imgTenzing.VerticalOptions = LayoutOptions.StartAndExpand;
            imgTenzing.Margin = new Thickness(0, -10, 0, 0);
            imgTenzing.Source = "newtenzingicon.png";

            imgNew.VerticalOptions = LayoutOptions.StartAndExpand;
            imgNew.Margin = new Thickness(0, -10, 0, 0);
            imgNew.Source = "newaccounticon.png";



            customerLayout.Children.Add(CustName);
            customerLayout.Children.Add(CustAddress);
            horizontalLayout.Children.Add(customerLayout);

            detailLayout.Children.Add(CustDistance);
            iconLayout.Children.Add(imgBHawks);
            iconLayout.Children.Add(imgTenzing);
            iconLayout.Children.Add(imgNew);
            detailLayout.Children.Add(iconLayout);
            horizontalLayout.Children.Add(detailLayout);

            cellWrapper.Children.Add(horizontalLayout);

            View = cellWrapper;
        }

        /// <summary>
        /// When the context becomes null, the labels and icons keep their previous values. When it
        /// is set, each flag hides or shows its icon. If all three are false, the icon row is empty
        /// but stays in the layout.
        /// </summary>
        protected override void OnBindingContextChanged() {
            base.OnBindingContextChanged();
            if(BindingContext != null) {
                CustName.Text = Name;
                CustAddress.Text = Address;
                CustDistance.Text = Distance;

                imgBHawks.IsVisible = IsBlackhawks;
                imgTenzing.IsVisible = IsTenzing;
                imgNew.IsVisible = IsNew;
            }
        }
    }
}
