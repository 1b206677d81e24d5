/*
 * Builds the tile that lets the user add an attachment on the anonymous incident page. It is a
 * Frame with no shadow and no padding, and it holds an icon label. Its width and height share one
 * binding to the attachments container's Width, run through a converter with the per-row count, so
 * it stays square and sized like a row slot. Tapping it calls NewAttachmentItem_Tapped.
 */
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.AndroidSpecific;
using Xamarin.Forms.Xaml;
using SkiaSharp;
using SkiaSharp.Views.Forms;
using Xamarin.Essentials;
using System.Net.Mail;
using Newtonsoft.Json;
using Evnenor.MobileCore;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;

namespace Evnenor.Ehsip {
    public partial class AnonymousIncidentPage : AnonymousIncidentPageBase
    {
        private Frame CreateNewAttachmentItem()
        {
            var frame = new Frame
            {
                BorderColor = (Color)FindStaticResource("EditorFrameColor"),
                CornerRadius = 0f,
                HasShadow = false
            };
            // Order 99 keeps this tile after children with the default order of zero, so it stays
            // last in the FlexLayout.
            FlexLayout.SetOrder(frame, 99);
            frame.SetBinding(Frame.HeightRequestProperty, CreateAttachmentSizeBinding());
            // This path resolves against the frame's inherited BindingContext, not the attachments
            // source.
            frame.SetBinding(Frame.IsVisibleProperty, "IsVisible");
            frame.Padding = new Thickness(0d);
            frame.SetBinding(Frame.WidthRequestProperty, CreateAttachmentSizeBinding());

            var tap = new TapGestureRecognizer();
            tap.Tapped += NewAttachmentItem_Tapped;
            frame.GestureRecognizers.Add(tap);

            frame.Content = new Label
            {
                FontFamily = (OnPlatform<string>)FindStaticResource("FontAwesome"),
                HorizontalTextAlignment = TextAlignment.Center,
                Text = "\uF067",
                VerticalTextAlignment = TextAlignment.Center
            };
            return frame;
        }

        private Binding CreateAttachmentSizeBinding()
        {
            return new Binding("Width",
                converter: (IValueConverter)FindStaticResource("divideConverter"),
                converterParameter: FindStaticResource("attachmentsPerRow"),
                source: attachments);
        }

        /// <summary>
        /// Page resources win over application resources for the same key. A missing key throws
        /// instead of returning null, so the caller's cast never gets null.
        /// </summary>
        private object FindStaticResource(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return value;
            // Application.Current can be null, hence the null-conditional.
            var appResources = Xamarin.Forms.Application.Current?.Resources;
            if (appResources != null && appResources.TryGetValue(key, out value))
                return value;
            throw new KeyNotFoundException($"StaticResource not found for key {key}");
        }
    }
}
