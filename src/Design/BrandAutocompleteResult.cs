/*
 * List cell that shows one brand suggestion's name as black text in a padded row with a coloured
 * background.
 */
using Xamarin.Forms;

namespace TelveLix.Design
{
    public class BrandAutocompleteResult : ViewCell
    {
        /// <summary>
        /// Bindable, so a list's item template can bind it to a field of each item.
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

		public BrandAutocompleteResult()
        {
			cellWrapper.BackgroundColor = Color.FromHex("#DCD7CA");
			cellWrapper.Padding = new Thickness(5, 5, 5, 5);

			horizontalLayout.Orientation = StackOrientation.Horizontal;

			BrandName.TextColor = Color.Black;
			BrandName.VerticalOptions = LayoutOptions.CenterAndExpand;
			horizontalLayout.Children.Add(BrandName);

			cellWrapper.Children.Add(horizontalLayout);

            this.View = cellWrapper;
        }
        /// <summary>
        /// Each time a non-null binding context arrives, the current Name is copied into the label.
        /// If Name changes later on its own, the label keeps the old text until the context changes
        /// again.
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
