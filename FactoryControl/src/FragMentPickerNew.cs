/*
 * Implements a segment picker: a Slider whose own Value is a position kept between BeginValue and
 * EndValue, with a template holding three inner sliders. OnApplyTemplate finds the inner sliders,
 * takes the thumbs of the two end sliders and hooks all three ValueChanged events. The end
 * handlers clamp BeginValue and EndValue against each other and the range, pull Value into the
 * segment, cancel a thumb drag when IsGapValid reports the ends too close, and raise a routed
 * event. Holding the left button on the control and moving the mouse sets Value from the pointer's
 * x position.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace FactoryControl
{
    /// <summary>
    /// 片段选取器
    /// </summary>
    public class FragMentPickerNew : Slider
    {


        /// <summary>
        /// IsGapValid reads this slider's value as the segment end, and its changes set EndValue.
        /// </summary>
        public Slider _sliderLeft;
        /// <summary>
        /// Its value is read as the segment begin, and its changes set BeginValue.
        /// </summary>
        public Slider _sliderRight;
        public Slider _sliderActual;

        #region Thumb

        /// <summary>
        /// Taken from the end sliders' tracks so that their drags can be cancelled when the gap
        /// becomes too small.
        /// </summary>
        private Thumb thumbLeft;
        private Thumb thumbRight;
        #endregion


        /// <summary>
        /// 起始位置值
        /// </summary>

        public static readonly DependencyProperty BeginValueProperty =
            DependencyProperty.Register("BeginValue", typeof(double), typeof(FragMentPickerNew), new FrameworkPropertyMetadata(0.0, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnBeginValuePropertyChanged));

        /// <summary>
        /// Starts at 0 like BeginValue, so both ends coincide until a binding or the handlers move
        /// them.
        /// </summary>
        public static readonly DependencyProperty EndValueProperty =
          DependencyProperty.Register("EndValue", typeof(double), typeof(FragMentPickerNew), new FrameworkPropertyMetadata(0.0, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        /// <summary>
        /// Position inside the segment.
        /// </summary>
        public static readonly DependencyProperty ActualValueProperty =
         DependencyProperty.Register("ActualValue", typeof(double), typeof(FragMentPickerNew), new FrameworkPropertyMetadata(0.0, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));


        static FragMentPickerNew()
        {
            // Makes the implicit style keyed on this type apply instead of the Slider style.
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(FragMentPickerNew), new FrameworkPropertyMetadata(typeof(FragMentPickerNew)));
        }

        private static void OnBeginValuePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as FragMentPickerNew).OnBeginValueChanged((double)e.OldValue, (double)e.NewValue);
        }

        private void OnBeginValueChanged(double oldValue, double newValue)
        {
        }

        public double BeginValue
        {
            get => (double)GetValue(BeginValueProperty);
            set => SetValue(BeginValueProperty, value);
        }

        public double EndValue
        {
            get => (double)GetValue(EndValueProperty);
            set => SetValue(EndValueProperty, value);
        }

        /// <summary>
        ///  实际值
        /// </summary>
        public double ActualValue
        {
            get => (double)GetValue(ActualValueProperty);
            set => SetValue(ActualValueProperty, value);
        }

        /// <summary>
        /// 构造函数
        /// </summary>
        public FragMentPickerNew()
        {
            Loaded += FragMentPickerNew_Loaded;
        }

        private void FragMentPickerNew_Loaded(object sender, RoutedEventArgs e)
        {
            IsGapValid();
        }

        /// <summary>
        /// 尺寸变化
        /// </summary>
        /// <param name="sizeInfo"></param>
        protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo)
        {
            // The gap is measured only along the width, so height changes need no check.
            if (sizeInfo.WidthChanged)
            {
                IsGapValid();
            }

            base.OnRenderSizeChanged(sizeInfo);
        }

        /// <summary>
        /// 检查两端滑块间距是否有效
        /// </summary>
        /// <returns></returns>
        private bool IsGapValid()
        {
            // A zero Maximum would divide by zero in the pixel conversion below, so it counts as
            // invalid, as does a call before the template has supplied the sliders.
            if (Maximum == 0.0)
            {
                return false;
            }
            if (_sliderLeft == null || _sliderRight == null)
            {
                return false;
            }
            var endValue = _sliderLeft.Value;
            var beginValue = _sliderRight.Value;
            // Values map to pixels as a share of Maximum. Example: width 500, Maximum 100, end 40
            // and begin 38 give 200 and 190 pixels, a gap of 10, which fails the check below.
            var endPixel = ActualWidth * (endValue / Maximum);
            var beginPixel = ActualWidth * (beginValue / Maximum);
            // SliderLeft holds the end and SliderRight the begin, so the gap is end minus begin.
            var gap = endPixel - beginPixel;
            // An end marker at zero also counts as invalid.
            if (endPixel == 0.0 || gap <= 10.0)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// 应用模板
        /// </summary>
        public override void OnApplyTemplate()
        {
            // The template must hold sliders with these three names, since all are used without a
            // null check. Only the two end sliders get their templates applied, because only their
            // thumbs are needed.
            _sliderLeft = Template.FindName("SliderLeft", this) as Slider;
            _sliderRight = Template.FindName("SliderRight", this) as Slider;
            _sliderActual = Template.FindName("SliderActual", this) as Slider;
            _sliderLeft.ApplyTemplate();
            _sliderRight.ApplyTemplate();

            var trackLeft = _sliderLeft.Template.FindName("PART_Track", _sliderLeft) as Track;
            var trackRight = _sliderRight.Template.FindName("PART_Track", _sliderRight) as Track;

            thumbLeft = trackLeft.Thumb;
            thumbRight = trackRight.Thumb;

            _sliderLeft.ValueChanged += SliderLeft_ValueChanged;
            _sliderRight.ValueChanged += SliderRight_ValueChanged;
            _sliderActual.ValueChanged += _sliderActual_ValueChanged;

            thumbLeft.PreviewMouseDown += ThumbLeft_PreviewMouseDown;
            thumbRight.PreviewMouseDown += ThumbLeft_PreviewMouseDown;
            base.OnApplyTemplate();
        }

        private void ThumbLeft_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {

        }

        /// <summary>
        /// Set by a left press anywhere in the control, thumbs included, because the tunnelling
        /// preview event reaches this control before its children; a release clears it.
        /// </summary>
        private bool IsMouseDown = false;

        /// <summary>
        /// 重载鼠标左键不松开状态
        /// </summary>
        /// <param name="e"></param>
        protected override void OnPreviewMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            IsMouseDown = true;

            base.OnPreviewMouseLeftButtonDown(e);
        }

        protected override void OnPreviewMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            IsMouseDown =  false;
            base.OnPreviewMouseLeftButtonUp(e);
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            // The button may have been released outside the control, where no up event reaches it.
            IsMouseDown &= e.LeftButton == MouseButtonState.Pressed;
            if (IsMouseDown)
            {
                var p = e.GetPosition(this);
                // The pointer's share of the width scales to Maximum: x 100 on a 400-pixel control
                // with Maximum 100 gives 25, which Slider then coerces into Minimum..Maximum.
                SetCurrentValue(ValueProperty, p.X / this.ActualWidth * this.Maximum);
            }
            
            base.OnMouseMove(e);
        }

        /// <summary>
        /// Holds Value inside BeginValue and EndValue. Value is moved with SetCurrentValue, here
        /// and wherever this control moves it, so that a one-way binding on it stays in place.
        /// </summary>
        private void _sliderActual_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // Values between the two bounds are left alone.
            if (e.NewValue < BeginValue)
            {
                SetCurrentValue(ValueProperty, BeginValue);
                return;
            }

            if (e.NewValue > EndValue)
            {
                SetCurrentValue(ValueProperty, EndValue);
            }
        }

        /// <summary>
        /// 右侧值变化
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SliderRight_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // A begin past EndValue is pinned to EndValue. One under Minimum reverts to the
            // previous value truncated by the long cast, so an old value of 12.7 gives 12.
            if (e.NewValue > EndValue)
            {
                BeginValue = EndValue;
            }
            else if (e.NewValue < Minimum)
            {
                BeginValue = (long)e.OldValue;
            }
            // A position left before the moved begin slider jumps to BeginValue.
            if (Value < e.NewValue)
            {
                SetCurrentValue(ValueProperty, BeginValue);
            }
            // Once the ends are 10 pixels or less apart, the right thumb's drag is cancelled,
            // ending the move of the begin slider.
            if (!IsGapValid())
            {
                if (thumbRight != null)
                {
                    thumbRight.CancelDrag();
                }
            }
            // This right-hand handler raises SliderLeft_ValueChangedEvent, so
            // CustomSliderLeft_ValueChanged subscribers hear of SliderRight changes; the args
            // carry only this control as source, no values.
            RoutedEventArgs newEventArgs = new RoutedEventArgs(SliderLeft_ValueChangedEvent, this);
            RaiseEvent(newEventArgs);
        }
        /// <summary>
        /// 左侧值变化
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SliderLeft_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // Mirrors the begin handler: an end under BeginValue is pinned to it, one above
            // Maximum reverts to the truncated old value, and a position beyond the new end is
            // pulled back to EndValue.
            if (e.NewValue < BeginValue)
            {
                EndValue = BeginValue;
            }
            else if (e.NewValue > Maximum)
            {
                EndValue = (long)e.OldValue;
            }
            if (Value > e.NewValue)
            {
                SetCurrentValue(ValueProperty, EndValue);
            }
            if (!IsGapValid())
            {
                if (thumbLeft != null)
                {
                    thumbLeft.CancelDrag();
                }
            }
            // This left-hand handler raises the event registered as SliderRight_ValueChangedEvent,
            // so subscribers to CustomSliderRight_ValueChanged hear about SliderLeft changes.
            RoutedEventArgs newEventArgs = new RoutedEventArgs(SliderRight_ValueChangedEvent, this);
            RaiseEvent(newEventArgs);
        }

        //// 定义一个路由事件
        public static readonly RoutedEvent SliderLeft_ValueChangedEvent = EventManager.RegisterRoutedEvent(
            "SliderLeft_ValueChangedEvent",//路由事件的名字
            RoutingStrategy.Bubble,//路由的机制：冒泡
            typeof(RoutedPropertyChangedEventArgs<double>),
            typeof(FragMentPickerNew)
            );

        // CLR事件包装器，对应路由事件
        public event RoutedEventHandler CustomSliderLeft_ValueChanged
        {
            add { this.AddHandler(SliderLeft_ValueChangedEvent, value); }
            remove { this.RemoveHandler(SliderLeft_ValueChangedEvent, value); }
        }


        //// 定义一个路由事件
        public static readonly RoutedEvent SliderRight_ValueChangedEvent = EventManager.RegisterRoutedEvent(
            "SliderRight_ValueChangedEvent",//路由事件的名字
            RoutingStrategy.Bubble,//路由的机制：冒泡
            typeof(RoutedPropertyChangedEventArgs<double>),
            typeof(FragMentPickerNew)
            );

        // CLR事件包装器，对应路由事件
        public event RoutedEventHandler CustomSliderRight_ValueChanged
        {
            add { this.AddHandler(SliderRight_ValueChangedEvent, value); }
            remove { this.RemoveHandler(SliderRight_ValueChangedEvent, value); }
        }
    }
}
