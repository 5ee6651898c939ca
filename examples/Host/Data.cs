// Plain data where the inspector would hold it: cars, online settings and sound pools.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace GameHost
{
    /// <summary>
    /// Each method builds new objects on every call, and nothing is cached, so two callers never
    /// share a list.
    /// </summary>
    public static class Data
    {
        /// <summary>
        /// The starter pack refers to a car by one of these strings, so renaming a model here also
        /// changes which car that pack names.
        /// </summary>
        public static readonly string[] CarModels = { "Hatchback", "Sedan", "Coupe" };

        // A few cars, the first free; each with colours, decals and tires.
        public static List<CarData> Cars()
        {
            // Prices rise with the model: 0, 20000 and 60000. Only the two paid cars get the extra
            // life, and every stat grows along the list.
            return new List<CarData>
            {
                Car(CarModels[0], 0, false, 150f, 30f, 40f, 60f),
                Car(CarModels[1], 20000, true, 170f, 34f, 45f, 70f),
                Car(CarModels[2], 60000, true, 190f, 38f, 50f, 80f)
            };
        }

        /// <summary>
        /// Every car gets engine sound id 10 and the same three colours, two decals and two tires.
        /// In each list the first option costs 0. Decal and tire folders are the strings "0" and
        /// "1".
        /// </summary>
        private static CarData Car(string model, int price, bool extraLife, float maxSpeed, float acceleration, float braking, float handling)
        {
            return new CarData
            {
                model = model,
                price = price,
                hasExtraLife = extraLife,
                maxSpeed = maxSpeed,
                acceleration = acceleration,
                braking = braking,
                handling = handling,
                engineSoundID = 10,
                availableColors = new[]
                {
                    new CarColor { color = Color.red, price = 0 },
                    new CarColor { color = Color.blue, price = 1000 },
                    new CarColor { color = Color.white, price = 2000 }
                },
                availableDecals = new[] { new CarDecal { folder = "0", price = 0 }, new CarDecal { folder = "1", price = 1500 } },
                availableTires = new[] { new CarTire { folder = "0", price = 0 }, new CarTire { folder = "1", price = 2500 } }
            };
        }

        public static SettingsData Settings()
        {
            // The store builds its coin packs from a separate call to this method, so a pack added
            // here also appears there. newCoins exceeds oldCoins in both packs, and each price
            // exists both as display text and as a double.
            return new SettingsData
            {
                coinPacks = new List<CoinPackData>
                {
                    new CoinPackData { id = "coins_small", title = "Pile of coins", currency = "$", oldCoins = 10000, newCoins = 15000, price = "$0.99", priceDouble = 0.99 },
                    new CoinPackData { id = "coins_big", title = "Bag of coins", currency = "$", oldCoins = 50000, newCoins = 80000, price = "$4.99", priceDouble = 4.99 }
                },
                starterPack = new StarterPackData { currency = "$", duration = 3 * 24 * 3600, coins = 50000, tickets = 5, carModel = CarModels[1], price = 1.99 },
                gameOffer1 = new GameOfferData { url = "https://play.example/game1", icon = string.Empty, name = "game1", coins = 1500 },
                gameOffer2 = new GameOfferData { url = "https://play.example/game2", icon = string.Empty, name = "game2", coins = 2000 },
                facebookPageURL = "https://www.facebook.com/examplegamepage",
                offerFacebookCoins = 1000,
                offerGooglePlusCoins = 1000,
                offerVideoCoins = 500,
                offerRateURL = "https://play.example/rate",
                offerRateCoins = 1500,
                offerPlusOneCoins = 800,
                interstitialsMinInterval = 60,
                countryCode = "DE"
            };
        }

        // A sound pool for every kind of sound the game plays.
        public static AudioPool[] Pools()
        {
            List<AudioPool> pools = new List<AudioPool>();
            // One pool is made per member of the enum, each holding one clip named after that
            // member, so the array length always equals the enum's member count.
            foreach (AudioType type in Enum.GetValues(typeof(AudioType)))
            {
                pools.Add(new AudioPool { name = type.ToString(), type = type, clips = new[] { new AudioClip { name = type.ToString() } } });
            }
            return pools.ToArray();
        }
    }
}
