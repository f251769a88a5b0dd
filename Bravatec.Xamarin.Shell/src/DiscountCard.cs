/*
 * Shows a voucher as an animated card that flips to reveal a QR code. The constructor builds a
 * two-row grid with an instruction label on top and, below it, a container holding two stacked
 * faces. The front face is a SkiaSharp canvas with the voucher code and a timestamp. The back face
 * is a QR panel that starts hidden and edge-on. One tap recognizer is shared by both faces, and
 * its handler reads the sender's ClassId to choose the flip direction. A Device timer repaints the
 * canvas while b_Shown is true and is restarted from OnAppearing, and CallQR fetches the QR image
 * in the background and fills it in on the main thread.
 */
using System;
using System.Threading.Tasks;
using Bravatec.Xamarin.Forms;
using Xamarin.Forms;
using System.IO;

using SkiaSharp;
using SkiaSharp.Views.Forms;

namespace Bravatec.Xamarin.Shell
{
	public class DiscountCard : ContentPage
	{
        /// <summary>
        /// fr_Card is the clipping container for both faces, g_CardTurn is the front face and g_QR
        /// is the back face.
        /// </summary>
        Grid fr_Card, g_QR, g_CardTurn;
        /// <summary>
        /// Attached to both faces, so the Tapped handler receives whichever face was tapped as its
        /// sender.
        /// </summary>
        TapGestureRecognizer tap_Voucher = new TapGestureRecognizer();

        Core.Models.Api.Campus.Benefit.Voucher item;

        DataManager dm;

		CachedImageExtended ci_QR;
        Label lbl_Tap;

		/// <summary>
		/// Frame counter that cycles 0 to 49; only 0 to 4 pick distinct palettes, so frames 5 to 49
		/// all use the last one.
		/// </summary>
		int i_Gradient;

		SKCanvasView cv_Card;
		/// <summary>
		/// b_Ticking is true while a timer is alive, which stops OnAppearing from starting a second
		/// timer beside it.
		/// </summary>
		bool b_Shown = true, b_Ticking;

		public DiscountCard (DataManager data, Core.Models.Api.Campus.Benefit.Voucher VoucherItem)
		{
            dm = data;
            item = VoucherItem;


			Grid g = new Grid()
            {
                BackgroundColor = Color.FromHex("1F1928")
            };
			// Star heights 1 and 2 give the label a third of the page height and the card area two
			// thirds.
			g.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(1, GridUnitType.Star) });
			g.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(2, GridUnitType.Star) });

            lbl_Tap = new Label()
            {
                Text = "Tap your digital card below to\ndisplay your QR code!",
                TextColor = Color.White,
                FontFamily = dm.Options.TextFamily,
                FontSize = dm.Options.PrimaryTextSize,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalOptions = LayoutOptions.Center
            };
            g.Children.Add(lbl_Tap);


            // Clipping stays on except while a flip runs, when rotated or scaled faces may extend
            // past the card's bounds.
            fr_Card = new Grid()
            {
                BackgroundColor = Color.FromHex("1F1928"),
                IsClippedToBounds = true,
                HeightRequest = 240,
                VerticalOptions = LayoutOptions.Start,
                Padding = 0,
                Margin = new Thickness(20, 0)
            };

            g_CardTurn = new Grid()
            {
                Padding = 0,
                Margin = 0
            };
            fr_Card.Children.Add(g_CardTurn);

            g_CardTurn.GestureRecognizers.Add(tap_Voucher);

            SKCanvasView canvasView = new SKCanvasView()
            {
                ClassId = "ShadowTop",
                Margin = new Thickness(0, 0),
                HeightRequest = 240,
                VerticalOptions = LayoutOptions.Center
            };
            canvasView.PaintSurface += OnPaintSurface;

            g_CardTurn.Children.Add(canvasView);


            // While the page is shown the canvas is repainted every 80 ms (12.5 frames per second)
            // and the gradient steps forward once per frame.
            cv_Card = canvasView;
            StartRepaint();

            Label code = new Label()
            {
                Text = item.Code.Value,
                TextColor = Color.White,
                FontFamily = dm.Options.TextFamilyBold,
                FontSize = dm.Options.LargeTextSize + 4,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalOptions = LayoutOptions.Center
            };
            g_CardTurn.Children.Add(code);

            Label date = new Label()
            {
                Text = DateTime.Now.ToString("dd MMM yyyy, HH:mm"),
                TextColor = Color.White,
                FontFamily = dm.Options.TextFamily,
                FontSize = dm.Options.PrimaryTextSize,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalOptions = LayoutOptions.End,
                Margin = new Thickness(0, 0, 0, 20)
            };
            g_CardTurn.Children.Add(date);


			g.Children.Add(fr_Card, 0, 1);
            

            // Begins edge-on at -90 degrees and 60% scale, the same pose the flip-back leaves it
            // in, so each flip-in animates to rotation 0 and scale 1.
            g_QR = new Grid()
            {
                IsVisible = false,
                ClassId = "QR",
                RotationY = -90,
                ScaleX = 0.6,
                ScaleY = 0.6,
                Padding = 0,
                Margin = 0,
                BackgroundColor = Color.Transparent
            };
            g_QR.Children.Add(new BoxView
            {
                BackgroundColor = Color.White,
                CornerRadius = 10
            });

            // If the image view cannot be created, the exception is ignored, ci_QR stays null, and
            // the back face shows only its background and date.
            try
            {
                ci_QR = new CachedImageExtended()
                {
                    HorizontalOptions = LayoutOptions.Center,
                    VerticalOptions = LayoutOptions.Center,
                    HeightRequest = 120,
                    WidthRequest = 120,
                    Aspect = Aspect.AspectFit
                };
                g_QR.Children.Add(ci_QR);
            }
            catch (Exception e)
            {
                e.ToString();
            }


            // The timestamp is taken once, when the page is built, and is not refreshed later.
            Label QRDate = new Label()
            {
                Text = DateTime.Now.ToString("dd MMM yyyy, HH:mm"),
                TextColor = Color.Black,
                FontFamily = dm.Options.TextFamily,
                FontSize = dm.Options.PrimaryTextSize,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalOptions = LayoutOptions.End,
                Margin = new Thickness(0, 0, 0, 20)
            };
            g_QR.Children.Add(QRDate);

            g_QR.GestureRecognizers.Add(tap_Voucher);

            fr_Card.Children.Add(g_QR);

            g.Children.Add(fr_Card, 0, 1);

            tap_Voucher.Tapped += Tap_Voucher_Tapped;

            Content = g;

            // Fire-and-forget: the constructor returns at once and the image appears whenever the
            // request completes.
            CallQR();
        }

        /// <summary>
        /// b_Ticking is set before the timer starts. On the first tick after the page is hidden,
        /// the callback returns false, which ends the Device timer and clears the flag so a later
        /// OnAppearing can start a fresh timer.
        /// </summary>
        private void StartRepaint()
        {
            b_Ticking = true;
            Device.StartTimer(TimeSpan.FromMilliseconds(80), () =>
            {
                if (!b_Shown)
                {
                    b_Ticking = false;
                    return false;
                }
                cv_Card.InvalidateSurface();
                return true;
            });
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            b_Shown = true;
            // If the page reappears within 80 ms of hiding, the old timer's next tick sees b_Shown
            // true again and keeps running, so no new timer is needed.
            if (!b_Ticking)
                StartRepaint();
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            b_Shown = false;
        }

        /// <summary>
        /// Runs the request on a pool thread, so blocking on .Result there does not freeze the UI.
        /// Item1 of the returned tuple tells whether the call succeeded and Item2 holds the model
        /// whose Qr field is base64 image data; on failure nothing happens and the image stays
        /// empty.
        /// </summary>
        async void CallQR()
        {
            await Task.Run(async () =>
            {
                var result = Task.Run(async () => await dm.api.CallApiAsync<Core.Models.Api.Campus.Benefit.Code>("/v1/benefits/qr?code=" + item.Code.Value, RequestMethod.Post)).Result;

                bool ok = result.Item1;
                var qr = result.Item2;

                if (ok)
                {
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        // The decode runs inside the main-thread callback, so a malformed string
                        // would throw there rather than on the worker.
                        byte[] imageAsBytes = Convert.FromBase64String(qr.Qr);
                        // The factory builds a new stream over the same bytes each time it is
                        // invoked, so the image can be loaded again.
                        ci_QR.Source = ImageSource.FromStream(() => {
                            return new MemoryStream(imageAsBytes);
                        });
                    });
                }
            });
        }

        /// <summary>
        /// Flip sequence: the tapped face turns edge-on and shrinks to 0.6 over 250 ms, the faces
        /// swap visibility, the other face turns back to 0 and scale 1 over 250 ms, and clipping
        /// returns after 500 ms in total. The animations are not awaited, so all three run together
        /// and each Task.Delay matches their length.
        /// </summary>
        private async void Tap_Voucher_Tapped(object sender, EventArgs e)
        {
            Grid g = (Grid)sender;
            fr_Card.IsClippedToBounds = false;

            if(g.ClassId == "QR")
            {
                g.RotateYTo(-90, 250, Easing.SinIn);
                g.ScaleYTo(0.6, 250, Easing.SinIn);
                g.ScaleXTo(0.6, 250, Easing.SinIn);

                await Task.Delay(250);

                g.IsVisible = false;
                // The front face re-enters from the +90 degree pose it was left in, so the flip
                // back turns in the opposite direction.
                g_CardTurn.IsVisible = true;

                g_CardTurn.RotateYTo(0, 250, Easing.SinOut);
                g_CardTurn.ScaleYTo(1, 250, Easing.SinOut);
                g_CardTurn.ScaleXTo(1, 250, Easing.SinOut);

                lbl_Tap.Text = "Tap your digital card below to\ndisplay your QR code!";
            }
            else
            {
                // Front face turns to +90 while the QR face comes in from -90, so the card appears
                // to keep turning one way.
                g.RotateYTo(90, 250, Easing.SinIn);
                g.ScaleYTo(0.6, 250, Easing.SinIn);
                g.ScaleXTo(0.6, 250, Easing.SinIn);

                await Task.Delay(250);

                g.IsVisible = false;
                g_QR.IsVisible = true;

                g_QR.RotateYTo(0, 250, Easing.SinOut);
                g_QR.ScaleYTo(1, 250, Easing.SinOut);
                g_QR.ScaleXTo(1, 250, Easing.SinOut);

                lbl_Tap.Text = "Show this QR code so they can scan\nit for you. We'll take care of the rest";
            }

            await Task.Delay(250);

            fr_Card.IsClippedToBounds = true;
        }

        /// <summary>
        /// Clears the surface and fills it with a rounded rectangle whose diagonal gradient is
        /// chosen by i_Gradient, then moves the counter on for the next timer-driven repaint.
        /// </summary>
        void OnPaintSurface(object sender, SKPaintSurfaceEventArgs e)
        {
            SKCanvas canvas = e.Surface.Canvas;
            SKImageInfo info = e.Info;

            canvas.Clear();

            SKColor FFF = new SKColor(255, 255, 255, 255);
            SKColor DDD = new SKColor(115, 112, 143, 255);
            SKColor A0A = new SKColor(140, 138, 162, 255);
            SKColor DADA = new SKColor(113, 110, 148, 255);
            SKColor ADA = new SKColor(63, 61, 86, 255);

            SKColor DADE = new SKColor(103, 110, 148, 255);
            SKColor DAAA = new SKColor(80, 77, 107, 255);
            SKColor ADAA = new SKColor(70, 67, 97, 255);



            // create the paint
            var paint = new SKPaint
            {
                Style = SKPaintStyle.Fill,
                Color = FFF,
                BlendMode = SKBlendMode.SrcIn,
                IsAntialias = true
            };

            // Covers the full surface in pixels, from info rather than the view's layout size.
            SKRect squareRect = new SKRect(0, 0, info.Width, info.Height);




            paint.Shader = SKShader.CreateLinearGradient(
                new SKPoint(squareRect.Left, squareRect.Top),
                new SKPoint(squareRect.Right, squareRect.Bottom),
                new SKColor[] { DDD, A0A, DADA, ADA },
                null,
                SKShaderTileMode.Clamp
            );

            // Across gradient1 to gradient4 the brightest colour, DDD, moves one stop further
            // along the diagonal, so a highlight sweeps across the card before the darker
            // palettes.
            SKColor[] gradient1 = new SKColor[] { DDD, DADE, DAAA, ADAA };
            SKColor[] gradient2 = new SKColor[] { DADE, DDD, DADE, DAAA };
            SKColor[] gradient3 = new SKColor[] { DAAA, DADE, DDD, DADE };
            SKColor[] gradient4 = new SKColor[] { ADAA, DAAA, DADE, DDD };
            SKColor[] gradient5 = new SKColor[] { ADA, ADAA, DAAA, DADE };
            SKColor[] gradient6 = new SKColor[] { ADAA, ADA, ADAA, DAAA };

            // Passing null positions spaces the four colours evenly from the top-left corner to
            // the bottom-right corner.
            paint.Shader = SKShader.CreateLinearGradient(
                new SKPoint(squareRect.Left, squareRect.Top),
                new SKPoint(squareRect.Right, squareRect.Bottom),
                i_Gradient == 0 ? gradient1 : i_Gradient == 1 ? gradient2 : i_Gradient == 2 ? gradient3 : i_Gradient == 3 ? gradient4 : i_Gradient == 4 ? gradient5 : gradient6,
                null,
                SKShaderTileMode.Clamp
            );

            // draw the rounded square
            canvas.DrawRoundRect(squareRect, 25, 25, paint);

            i_Gradient++;
            // At 80 ms per frame the 50-frame cycle lasts 4 seconds, with the sweep taking the
            // first 0.4 seconds.
            if (i_Gradient == 50)
            {
                i_Gradient = 0;
            }
        }
	}
}
