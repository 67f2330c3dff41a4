// Stand-in for Google's mobile ads plug-in (GoogleMobileAds.Api); not the ad service. Ads load at
// once with no network and never fail; showing, hiding, closing or destroying one is printed.
using System;

namespace GoogleMobileAds.Api
{
    public class AdRequest
    {
        public class Builder
        {
            public AdRequest Build()
            {
                return new AdRequest();
            }
        }
    }

    public class AdSize
    {
        public static readonly AdSize Banner = new AdSize();
    }

    public enum AdPosition
    {
        Bottom
    }

    public class AdFailedToLoadEventArgs : EventArgs
    {
    }

    public class BannerView
    {
        private readonly string place;

        /// <summary>
        /// The ad unit id and size are ignored in this stub, while the plugin uses them for the ad
        /// it requests.
        /// </summary>
        public BannerView(string adUnitId, AdSize adSize, AdPosition position)
        {
            this.place = "at the " + position.ToString().ToLowerInvariant();
        }

        public BannerView(string adUnitId, AdSize adSize, int x, int y)
        {
            this.place = "at (" + x + ", " + y + ")";
        }

        /// <summary>
        /// The banner on screen, if any.
        /// </summary>
        public static BannerView Shown { get; internal set; }

        public event EventHandler<EventArgs> OnAdLoaded;

#pragma warning disable CS0067 // With no network, a load never fails.
        public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;
#pragma warning restore CS0067

        public void LoadAd(AdRequest request)
        {
            // OnAdLoaded is raised before LoadAd returns, so a handler added after the call never
            // hears it; the plugin raises it later, once the request comes back.
            this.OnAdLoaded?.Invoke(this, EventArgs.Empty);
        }

        public void Show()
        {
            Shown = this;
            Console.WriteLine("Banner shown " + this.place);
        }

        public void Hide()
        {
            this.Remove("hidden");
        }

        public void Destroy()
        {
            this.Remove("destroyed");
        }

        public override string ToString()
        {
            return "banner " + this.place;
        }

        private void Remove(string how)
        {
            if (Shown == this)
            {
                Shown = null;
            }
            Console.WriteLine("Banner " + how);
        }
    }

    public class InterstitialAd
    {
        private bool loaded;

        /// <summary>
        /// The ad unit id is ignored here, unlike the plugin.
        /// </summary>
        public InterstitialAd(string adUnitId)
        {
        }

        /// <summary>
        /// The interstitial on screen until the player closes it, if any.
        /// </summary>
        public static InterstitialAd Shown { get; internal set; }

        public event EventHandler<EventArgs> OnAdClosed;

#pragma warning disable CS0067 // With no network, a load never fails.
        public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;
#pragma warning restore CS0067

        /// <summary>
        /// The player closes the interstitial on screen: the host's close.
        /// </summary>
        public static bool Close()
        {
            InterstitialAd ad = Shown;
            if (ad == null)
            {
                return false;
            }
            Shown = null;
            Console.WriteLine("Interstitial closed");
            ad.OnAdClosed?.Invoke(ad, EventArgs.Empty);
            return true;
        }

        public void LoadAd(AdRequest request)
        {
            this.loaded = true;
        }

        public void Show()
        {
            if (this.loaded)
            {
                Shown = this;
                Console.WriteLine("Interstitial shown");
            }
        }

        public void Destroy()
        {
            if (Shown == this)
            {
                Shown = null;
            }
            Console.WriteLine("Interstitial destroyed");
        }
    }
}
