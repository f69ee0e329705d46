/*
 * Wraps a WPF DatePicker around a DateTime dependency property. Picking a day changes only the
 * date part, and a Value set from outside moves the picker's selection.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace ZalteTia.Common.CustomControl
{
    /// <summary>
    /// 日期选择控件，Value 默认双向绑定。选择日期时保留 Value 原来的时刻。
    /// </summary>
    public class DateTimePicker : UserControl
    {
        /// <summary>
        /// The default is today at midnight.
        /// </summary>
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register(
            "Value", typeof(DateTime), typeof(DateTimePicker),
            new FrameworkPropertyMetadata(DateTime.Today, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, valueChanged));

        private readonly DatePicker picker = new DatePicker();

        public DateTimePicker()
        {
            // This runs before the handler is attached, so the first selection does not write back
            // into Value.
            picker.SelectedDate = Value.Date;
            picker.SelectedDateChanged += picker_SelectedDateChanged;
            Content = picker;
        }

        public DateTime Value
        {
            get { return (DateTime)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        private void picker_SelectedDateChanged(object sender, SelectionChangedEventArgs e)
        {
            // Clearing the picker leaves Value as it was.
            if (picker.SelectedDate.HasValue)
            {
                // With Value at 08:30, picking another day gives that day at 08:30. valueChanged
                // then selects the same date again, which raises no change, so the round trip
                // stops.
                Value = picker.SelectedDate.Value.Date + Value.TimeOfDay;
            }
        }

        private static void valueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((DateTimePicker)d).picker.SelectedDate = ((DateTime)e.NewValue).Date;
        }
    }
}
