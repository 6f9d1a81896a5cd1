using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;

namespace RenriNex.ValreRix.Basismodul
{
    /// <summary>
    /// Die gesetzlichen Feiertage eines Jahres (feste und von Ostern abhängige) mit den Bundesländern, in denen sie gelten.
    /// </summary>
    public class FeiertagLogic
    {
        private static readonly ConcurrentDictionary<int, FeiertagLogic> instances = new ConcurrentDictionary<int, FeiertagLogic>();
        private static readonly FeiertageInBundesland[] alle = (FeiertageInBundesland[])Enum.GetValues(typeof(FeiertageInBundesland));

        private readonly List<Feiertag> feiertage = new List<Feiertag>();

        public static FeiertagLogic GetInstance(int jahr)
        {
            return instances.GetOrAdd(jahr, j => new FeiertagLogic(j));
        }

        private FeiertagLogic(int jahr)
        {
            var ostern = GetOstersonntag(jahr);
            Add(true, new DateTime(jahr, 1, 1), "Neujahr", alle);
            Add(true, new DateTime(jahr, 1, 6), "Heilige Drei Könige", FeiertageInBundesland.BadenWürttemberg, FeiertageInBundesland.Bayern, FeiertageInBundesland.SachsenAnhalt);
            Add(false, ostern.AddDays(-2), "Karfreitag", alle);
            Add(false, ostern.AddDays(1), "Ostermontag", alle);
            Add(true, new DateTime(jahr, 5, 1), "Maifeiertag", alle);
            Add(false, ostern.AddDays(39), "Christi Himmelfahrt", alle);
            Add(false, ostern.AddDays(50), "Pfingstmontag", alle);
            Add(false, ostern.AddDays(60), "Fronleichnam", FeiertageInBundesland.BadenWürttemberg, FeiertageInBundesland.Bayern, FeiertageInBundesland.Hessen,
                FeiertageInBundesland.NordrheinWestfalen, FeiertageInBundesland.RheinlandPfalz, FeiertageInBundesland.Saarland);
            Add(true, new DateTime(jahr, 8, 15), "Mariä Himmelfahrt", FeiertageInBundesland.Saarland);
            Add(true, new DateTime(jahr, 10, 3), "Tag der Deutschen Einheit", alle);
            Add(true, new DateTime(jahr, 11, 1), "Allerheiligen", FeiertageInBundesland.BadenWürttemberg, FeiertageInBundesland.Bayern,
                FeiertageInBundesland.NordrheinWestfalen, FeiertageInBundesland.RheinlandPfalz, FeiertageInBundesland.Saarland);
            Add(true, new DateTime(jahr, 12, 25), "1. Weihnachtstag", alle);
            Add(true, new DateTime(jahr, 12, 26), "2. Weihnachtstag", alle);
            feiertage.Sort();
        }

        public IEnumerable<Feiertag> Feiertage
        {
            get { return feiertage; }
        }

        public bool IsFeiertag(DateTime datum, FeiertageInBundesland bundesland)
        {
            return feiertage.Any(f => f.Datum.Date == datum.Date && f.Bundeslaender.Contains(bundesland));
        }

        private void Add(bool isFix, DateTime datum, string name, params FeiertageInBundesland[] bundeslaender)
        {
            feiertage.Add(new Feiertag(isFix, datum, name, bundeslaender));
        }

        /// <summary>
        /// Ostersonntag nach der Gaußschen Osterformel (gregorianischer Kalender).
        /// </summary>
        private static DateTime GetOstersonntag(int jahr)
        {
            int a = jahr % 19, b = jahr / 100, c = jahr % 100, d = b / 4, e = b % 4;
            int f = (b + 8) / 25, g = (b - f + 1) / 3, h = (19 * a + b - d - g + 15) % 30;
            int i = c / 4, k = c % 4, l = (32 + 2 * e + 2 * i - h - k) % 7, m = (a + 11 * h + 22 * l) / 451;
            int monat = (h + l - 7 * m + 114) / 31, tag = (h + l - 7 * m + 114) % 31 + 1;
            return new DateTime(jahr, monat, tag);
        }
    }
}
