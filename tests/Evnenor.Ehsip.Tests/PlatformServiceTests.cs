/*
 * Tests of the Android platform services and custom renderers that bypass the screens: encrypted
 * entity storage and caching in EntityManager, locale mapping, image resizing, and the picker and
 * gradient renderers. Renderer work runs on the main looper through Invoke, which returns the
 * lambda's value, and the native views are checked afterwards. The locale test changes
 * process-wide culture, so it restores both cultures in finally.
 */
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Android.OS;
using Evnenor.Ehsip.Droid;
using Evnenor.Ehsip.Localization;
using Evnenor.Ehsip.Models;
using Evnenor.Ehsip.Storage;
using Evnenor.MobileCore.Controls;
using SkiaSharp;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Xunit;
using CorePicker = Evnenor.MobileCore.Controls.BindablePicker;
using CorePickerRenderer = Evnenor.MobileCore.Droid.Renderers.BindablePickerRenderer;

namespace Evnenor.Ehsip.Tests
{
    [Collection("App")]
    public class PlatformServiceTests
    {
        readonly AppFixture _app;

        public PlatformServiceTests(AppFixture app)
        {
            _app = app;
        }

        [Fact]
        public async Task EntityManagerStoresAnEncryptedEntityReadsItBackAndClearsIt()
        {
            // The entity is stored as .jdb files in the personal folder. Their raw text must not
            // contain the property name, while GetEntity must still read the value back.
            await EntityManager.SaveEntity(new VerifyNewUser { NewUser = true });

            Assert.True(EntityManager.GetEntity<VerifyNewUser>().NewUser);
            var stored = Directory.GetFiles(App.FileSystem.PersonalFolderPath, "*.jdb").Select(File.ReadAllText);
            Assert.DoesNotContain(stored, text => text.Contains("NewUser"));

            // After ClearEntity, GetEntity gives null.
            await EntityManager.ClearEntity<VerifyNewUser>();

            Assert.Null(EntityManager.GetEntity<VerifyNewUser>());
        }

        [Fact]
        public async Task ExecuteCacheCallsTheServerOnlyWhenNothingCachedMatches()
        {
            var calls = 0;
            // The server delegate counts its calls and returns one department with Id 2 on every
            // call.
            System.Func<Task<List<Department>>> server = () =>
            {
                calls++;
                return Task.FromResult(new List<Department> { new Department { Id = 2, Name = "Maintenance" } });
            };

            // The first call reaches the server (call 1) and caches the result. The Id 2 filter
            // matches the cached department, so the server is not called. The Id 3 filter finds no
            // cached match and calls the server again (call 2); its result has no Id 3 either, so
            // the filtered list is empty.
            await EntityManager.ExecuteCache(server);
            var cached = await EntityManager.ExecuteCache(server, d => d.Id == 2);
            var unmatched = await EntityManager.ExecuteCache(server, d => d.Id == 3);

            Assert.Equal("Maintenance", cached.Single().Name);
            Assert.Empty(unmatched);
            Assert.Equal(2, calls);
        }

        [Theory]
        [InlineData("ms-MY", "ms", 1086)]
        [InlineData("id-ID", "id-ID", 1057)]
        [InlineData("zh-TW", "zh-CHT", 1028)]
        [InlineData("zh-CN", "zh-Hans", 2052)]
        [InlineData("zh-Hant-TW", "zh-Hans", 2052)]
        [InlineData("fr-FR", "fr-FR", 1036)]
        public void LocalizeMapsTheAndroidLocaleToADotnetCultureAndItsLocaleId(string deviceCulture, string expected, short localeId)
        {
            // Both current cultures are saved here and restored in finally, so other tests in the
            // collection run under their own culture.
            var before = CultureInfo.CurrentCulture;
            var beforeUI = CultureInfo.CurrentUICulture;
            CultureInfo.CurrentCulture = new CultureInfo(deviceCulture);
            try
            {
                var localize = (ILocalize)new Localize();
                var culture = localize.GetCurrentCultureInfo();
                localize.SetLocale(culture);

                Assert.Equal(expected, culture.Name);
                Assert.Equal(localeId, App.DeviceLocaleId);
            }
            finally
            {
                CultureInfo.CurrentCulture = before;
                CultureInfo.CurrentUICulture = beforeUI;
            }
        }

        [Fact]
        public void ResizeImageGivesAJpegOfTheAskedSize()
        {
            // A blank 300×200 PNG encoded with SkiaSharp is the input.
            byte[] png;
            using (var bitmap = new SKBitmap(300, 200))
            using (var image = SKImage.FromBitmap(bitmap))
            using (var data = image.Encode(SKEncodedImageFormat.Png, 100))
                png = data.ToArray();

            var resized = App.ImageResizer.Resize(png, 120, 80);

            // Only the codec header is read: the output must be JPEG at exactly 120×80.
            using (var codec = SKCodec.Create(new MemoryStream(resized)))
            {
                Assert.Equal(SKEncodedImageFormat.Jpeg, codec.EncodedFormat);
                Assert.Equal(new SKSizeI(120, 80), codec.Info.Size);
            }
        }

        [Fact]
        public void PickerRendererShowsThePlaceholderColourUntilAnItemIsSelected()
        {
            // Index 0 is the placeholder entry. While it is selected the native text uses
            // PlaceholderColor, and selecting index 1 switches it to TextColor.
            var picker = new CorePicker { ItemsSource = new[] { "Select a site", "Plant A" }, SelectedIndex = 0, TextColor = Color.Black, PlaceholderColor = Color.Gray };
            // The renderer is created and bound on the main looper, and Invoke hands it back so
            // that its native control can be read afterwards.
            var renderer = Looper.MainLooper.Invoke(() =>
            {
                var r = new CorePickerRenderer(Android.App.Application.Context);
                r.SetElement(picker);
                return r;
            });

            // The colours are compared as Android ARGB integers after ToAndroid conversion.
            Assert.Equal(Color.Gray.ToAndroid().ToArgb(), renderer.Control.CurrentTextColor);

            Looper.MainLooper.Invoke(() => picker.SelectedIndex = 1);

            Assert.Equal(Color.Black.ToAndroid().ToArgb(), renderer.Control.CurrentTextColor);
        }

        [Fact]
        public void GradientLayoutRendererPaintsTheBackgroundFromTheStartColourToTheEndColour()
        {
            var layout = new GradientLayout { StartColor = Color.Red, EndColor = Color.Blue };
            var view = Looper.MainLooper.Invoke(() =>
            {
                var r = Platform.CreateRendererWithContext(layout, Android.App.Application.Context);
                // Laying the element out at 100×20 gives the native view a size to draw at.
                layout.Layout(new Rectangle(0, 0, 100, 20));
                return r.View;
            });

            using (var bitmap = new SKBitmap(view.Width, view.Height))
            {
                // The native view draws into the bitmap through an Android Canvas wrapping the
                // SKCanvas.
                Looper.MainLooper.Invoke(() =>
                {
                    using (var canvas = new SKCanvas(bitmap))
                        view.Draw(new Android.Graphics.Canvas(canvas));
                });

                // The top-left pixel must be almost pure red and the top-right almost pure blue,
                // within 5 per channel, so the gradient runs left to right.
                var start = bitmap.GetPixel(0, 0);
                var end = bitmap.GetPixel(view.Width - 1, 0);
                Assert.True(start.Red > 250 && start.Blue < 5, "starts red: " + start);
                Assert.True(end.Blue > 250 && end.Red < 5, "ends blue: " + end);
            }
        }
    }
}
