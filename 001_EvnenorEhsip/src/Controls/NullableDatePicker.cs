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

        readonly string dateFormat;
        bool updatingDate;

        public NullableDatePicker()
        {
            dateFormat = Format;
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

            if (propertyName == DateProperty.PropertyName && !updatingDate)
                NullableDate = Date;
        }

        void UpdateDate()
        {
            if (NullableDate.HasValue)
            {
                updatingDate = true;
                Date = NullableDate.Value;
                updatingDate = false;
                Format = dateFormat;
            }
            else
            {
                Format = NoDateFormat;
            }
        }
    }
}
