/*
 * Implements a range slider: a Slider whose template holds two inner sliders for the ends of a
 * selected span, one inner cursor slider, and a Rectangle drawn over the span. OnApplyTemplate
 * finds these parts and hooks each inner slider's ValueChanged. The end handlers clamp StartValue
 * and EndValue against each other and against Minimum and Maximum, pull CurrentValue back into the
 * span, and then call ClipSlider. ClipSlider turns the two values into pixel areas, sets
 * SelectionValue and places the rectangle; it also runs on Loaded and after every render size
 * change.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Shapes;

namespace FactoryControl
{
    public class CustomSlider : Slider
    {
        /// <summary>
        /// Its value changes set EndValue, not StartValue.
        /// </summary>
        public Slider _sliderLeft;
        public Rectangle _rectangle;
        /// <summary>
        /// Its value changes set StartValue.
        /// </summary>
        public Slider _sliderRight;
        public Slider _sliderActual;

        private Thumb thumbLeft;
        private Thumb thumbRight;
        private Thumb thumbActual;

        private static readonly DependencyProperty ActualRectProperty;
        private static readonly DependencyProperty EndRectProperty;
        private static readonly DependencyProperty SliderBackgroundProperty;
        private static readonly DependencyProperty StartRectProperty;
        public static readonly DependencyProperty EndValueProperty;
        public static readonly DependencyProperty StartValueProperty;
        public static readonly DependencyProperty CurrentValueProperty;
        public static readonly DependencyProperty SelectionValueProperty;

        static CustomSlider()
        {
            // Makes the implicit style keyed on this type apply instead of the Slider style.
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(CustomSlider), new FrameworkPropertyMetadata(typeof(CustomSlider)));
            ActualRectProperty = DependencyProperty.Register("ActualRect", typeof(Rect), typeof(CustomSlider));
            StartRectProperty = DependencyProperty.Register("StartRect", typeof(Rect), typeof(CustomSlider));
            EndRectProperty = DependencyProperty.Register("EndRect", typeof(Rect), typeof(CustomSlider));
            StartValueProperty = DependencyProperty.Register("StartValue", typeof(double), typeof(CustomSlider),
                new PropertyMetadata(0.0));
            CurrentValueProperty = DependencyProperty.Register("CurrentValue", typeof(double), typeof(CustomSlider),
                new PropertyMetadata(0.0));
            SliderBackgroundProperty = DependencyProperty.Register("SliderBackground", typeof(Brush),
                typeof(CustomSlider), new PropertyMetadata(new SolidColorBrush
                {
                    Color = Color.FromArgb(byte.MaxValue, byte.MaxValue, byte.MaxValue, byte.MaxValue)
                }));
            EndValueProperty = DependencyProperty.Register("EndValue", typeof(double), typeof(CustomSlider),
                new PropertyMetadata(100.0));
            // Registered without metadata, so it reads 0 until ClipSlider stores EndValue minus
            // StartValue.
            SelectionValueProperty =
                DependencyProperty.Register("SelectionValue", typeof(double), typeof(CustomSlider));
        }

        private Rect EndRect
        {
            get => (Rect)GetValue(EndRectProperty);
            set => SetValue(EndRectProperty, value);
        }

        private Rect ActualRect
        {
            get => (Rect)GetValue(ActualRectProperty);
            set => SetValue(ActualRectProperty, value);
        }

        private Rect StartRect
        {
            get => (Rect)GetValue(StartRectProperty);
            set => SetValue(StartRectProperty, value);
        }

        public double EndValue
        {
            get => (double)GetValue(EndValueProperty);
            set => SetValue(EndValueProperty, value);
        }

        public Brush SliderBackground
        {
            get => (Brush)GetValue(SliderBackgroundProperty);
            set => SetValue(SliderBackgroundProperty, value);
        }

        public double StartValue
        {
            get => (double)GetValue(StartValueProperty);
            set => SetValue(StartValueProperty, value);
        }

        public double CurrentValue
        {
            get => (double)GetValue(CurrentValueProperty);
            set => SetValue(CurrentValueProperty, value);
        }

        public double SelectionValue
        {
            get => (double)GetValue(SelectionValueProperty);
            set => SetValue(SelectionValueProperty, value);
        }


        public CustomSlider()
        {
            Loaded += Control_RangeSelector_Loaded;
        }

        protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo)
        {
            base.OnRenderSizeChanged(sizeInfo);
            ClipSlider();
        }

        public override void OnApplyTemplate()
        {
            // The template must provide sliders with these three names and a Rectangle named
            // Rectangle, since each is used below without a null check.
            _sliderLeft = Template.FindName("SliderLeft", this) as Slider;
            _sliderRight = Template.FindName("SliderRight", this) as Slider;
            _sliderActual = Template.FindName("SliderActual", this) as Slider;
            _rectangle = Template.FindName("Rectangle", this) as Rectangle;

            // Applying the inner templates now lets their PART_Track elements, and the thumbs
            // inside them, be found straight away.
            _sliderLeft.ApplyTemplate();
            _sliderRight.ApplyTemplate();
            _sliderActual.ApplyTemplate();

            var trackActual = _sliderActual.Template.FindName("PART_Track", _sliderActual) as Track;
            var trackLeft = _sliderLeft.Template.FindName("PART_Track", _sliderLeft) as Track;
            var trackRight = _sliderRight.Template.FindName("PART_Track", _sliderRight) as Track;
            thumbLeft = trackLeft.Thumb;
            thumbRight = trackRight.Thumb;
            thumbActual = trackActual.Thumb;
            _sliderLeft.ValueChanged += Slider_Increase_Mask_ValueChanged;
            _sliderRight.ValueChanged += Slider_Decrease_Mask_ValueChanged;
            _sliderActual.ValueChanged += Slider_Cursor_ValueChanged;

            base.OnApplyTemplate();
        }

        private void ClipSlider()
        {
            // Before layout the size is zero, so nothing is placed; the Loaded and size-change
            // calls redo the work later.
            if (ActualWidth == 0.0 || ActualHeight == 0.0)
            {
                return;
            }
            // Example: width 232 and a range of 0 to 100 give 2 pixels per unit, so StartValue 10
            // maps to 35 and EndValue 90 to 197.
            var pixelsPerUnit = (ActualWidth - 32.0) / (Maximum - Minimum);
            var startPixel = pixelsPerUnit * StartValue + 15.0;
            var endPixel = pixelsPerUnit * EndValue + 17.0;
            StartRect = new Rect(0.0, 0.0, startPixel,  ActualHeight);
            EndRect = new Rect(endPixel, 0.0,  ActualWidth,  ActualHeight);
            // ActualRect holds endPixel in its width slot, so the rectangle width below subtracts
            // Left to get the span length: 197 - 35 = 162 in the example above.
            ActualRect = new Rect(startPixel,  ActualHeight, endPixel,  ActualHeight);
            SelectionValue = EndValue - StartValue;
            Canvas.SetLeft(_rectangle, ActualRect.Left);
            Canvas.SetTop(_rectangle, 5.8);
            _rectangle.Width = ActualRect.Width - ActualRect.Left;
        }

        private void Control_RangeSelector_Loaded(object sender, RoutedEventArgs e)
        {
            ClipSlider();
        }

        private void Slider_Decrease_Mask_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // A start past EndValue is pinned to EndValue, and one under Minimum reverts to the
            // previous value. Example: EndValue 60 and a move to 70 give StartValue 60.
            if (e.NewValue > EndValue)
            {
                StartValue = EndValue;
            }
            else if (e.NewValue < Minimum)
            {
                StartValue = e.OldValue;
            }

            // A cursor left below the moved value jumps to the start, so a CurrentValue of 50 in
            // the example becomes 60.
            if (CurrentValue < e.NewValue)
            {
                CurrentValue = StartValue;
            }

            ClipSlider();
        }

        private void Slider_Increase_Mask_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // Mirrors the start handler: an end below StartValue is pinned to it, one above
            // Maximum reverts, and a cursor beyond the new value is pulled to EndValue.
            if (e.NewValue < StartValue)
            {
                EndValue = StartValue;
            }
            else if (e.NewValue > Maximum)
            {
                EndValue = e.OldValue;
            }

            if (CurrentValue > e.NewValue)
            {
                CurrentValue = EndValue;
            }

            ClipSlider();
        }

        private void Slider_Cursor_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // The return skips the upper check once the lower bound is applied; values inside the
            // span leave CurrentValue unchanged.
            if (e.NewValue < StartValue)
            {
                CurrentValue = StartValue;
                return;
            }

            if (e.NewValue > EndValue)
            {
                CurrentValue = EndValue;
            }
        }
    }
}
