/*
 * List cell showing a brand name, built the same way as BrandAutocompleteResult but with a
 * different background colour.
 */
using Xamarin.Forms;

namespace TelveLix.Design
{
    public class BrandResult : ViewCell
    {
        /// <summary>
        /// Bindable property that the item template binds. The cell reads it only when its binding
        /// context changes.
        /// </summary>
        public string Name 
        {
            get { return (string)GetValue(NameProperty); }
            set { SetValue(NameProperty, value); }
        }

        public static readonly BindableProperty NameProperty =
            BindableProperty.Create("Name", typeof(string), typeof(CustomerSearchResult), default(string));

        private StackLayout cellWrapper = new StackLayout();
		private StackLayout horizontalLayout = new StackLayout();
		private Label BrandName = new Label();

		public BrandResult()
        {
			cellWrapper.BackgroundColor = Color.FromHex("#B9B3A5");
			cellWrapper.Padding = new Thickness(5, 5, 5, 5);

			horizontalLayout.Orientation = StackOrientation.Horizontal;

			BrandName.TextColor = Color.Black;
			BrandName.VerticalOptions = LayoutOptions.CenterAndExpand;
			horizontalLayout.Children.Add(BrandName);

			cellWrapper.Children.Add(horizontalLayout);

            this.View = cellWrapper;
        }
        /// <summary>
        /// Sets the label from Name for each new non-null context. A null context leaves the
        /// previous text in place.
        /// </summary>
        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            if (BindingContext != null)
            {
                BrandName.Text = Name;
            }
        }
    }
}
