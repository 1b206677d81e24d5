using System;
using Xamarin.Forms;

namespace Evnenor.Ehsip.Controls
{
    /// <summary>
    /// A date picker whose value may be empty: while NullableDate is null no date is shown;
    /// a date the user picks (a change of Date) sets NullableDate.
    /// </summary>
    public class NullableDatePicker : DatePicker
    {
        // A custom format made only of an empty literal, so the picker shows no text.
        const string NoDateFormat = "''";

        public static readonly BindableProperty NullableDateProperty =
            BindableProperty.Create(nameof(NullableDate), typeof(DateTime?), typeof(NullableDatePicker), null, BindingMode.TwoWay,
                propertyChanged: (b, o, n) => ((NullableDatePicker)b).UpdateDate());

        readonly string _dateFormat;
        bool _updatingDate;

        public NullableDatePicker()
        {
            _dateFormat = Format;
            UpdateDate();
        }

        public DateTime? NullableDate
        {
            get { return (DateTime?)GetValue(NullableDateProperty); }
            set { SetValue(NullableDateProperty, value); }
        }

        protected override void OnPropertyChanged(string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);

            if (propertyName == DateProperty.PropertyName && !_updatingDate)
                NullableDate = Date;
        }

        void UpdateDate()
        {
            if (NullableDate.HasValue)
            {
                _updatingDate = true;
                Date = NullableDate.Value;
                _updatingDate = false;
                Format = _dateFormat;
            }
            else
            {
                Format = NoDateFormat;
            }
        }
    }
}
