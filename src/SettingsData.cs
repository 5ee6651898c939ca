/*
 * A serializable container of store packs, offers, advertising IDs, push intervals and version
 * numbers, with no behavior of its own. Its two [NonSerialized] fields are skipped by serializers
 * that honor that attribute, so they hold only values set at run time.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class SettingsData {
    [NonSerialized] public string hash;

    public List<CoinPackData> coinPacks;
    public StarterPackData starterPack;

    public GameOfferData gameOffer1;
    public GameOfferData gameOffer2;
    public string[] skus;
    public string facebookPageURL;
    public int offerFacebookCoins;
    public int offerGooglePlusCoins;
    public int offerVideoCoins;
    public string offerVideoAppId;
    public string offerRateURL;
    public int offerRateCoins;
    public int offerPlusOneCoins;

    public string analyticsPropertyID;

    public string admobPublisherID;
    public string admobBannerID;
    public string admobInterstitialID;

    public int interstitialsDailyLimit;
    public int interstitialsMinInterval;

    /// <summary>
    /// Excluded from serialization like hash, so it reads 0 after deserialization until code sets
    /// it.
    /// </summary>
    [NonSerialized] public int localTimeStamp;

    public int localizationVersion;

    public string countryCode;

    public int pushIDInterval1;
    public int pushIDInterval2;
    public int pushIDInterval3;
    public int pushIDInterval5;

    public int versionCode;
}
