/*
 * Computes Elo-style rating changes. Ratings have a floor of 1400, and the per-game cap shrinks as
 * the rating grows, interpolated between the entries of a threshold table. CalculateRatingDelta
 * delegates to the fair variant, which scales the cap by the result minus the expected score and
 * never returns 0.
 */
using System;
using System.Collections.Generic;

namespace SelroVan.Rating
{
	public class ELORating
	{
		static readonly int MIN_RATING;
		static readonly int MAX_RATING_DELTA;
		/// <summary>
		/// Keys are rating thresholds and values are the cap at that rating; SortedDictionary
		/// yields the keys in ascending order, which GetMaxRatingDelta relies on.
		/// </summary>
		static readonly SortedDictionary<int, int> MaxRatingDeltaThresholds;

		static ELORating()
		{
			MIN_RATING = 1400;
			MAX_RATING_DELTA = 50;
			MaxRatingDeltaThresholds = new SortedDictionary<int, int>
			{
				{ MIN_RATING, MAX_RATING_DELTA },
				{ 2000, 30 },
				{ 2500, 15 },
				{ 2800, 8 },
				{ 3000, 5 },
			};
		}

		public static int GetMinimalRating()
		{
			return MIN_RATING;
		}

		public static int CalculateRatingDelta(int playerRating, bool isPlayerWinner, int opponentRating)
		{
			return CalculateRatingDeltaFair(playerRating, isPlayerWinner, opponentRating);
		}

		private static int CalculateRatingDeltaFair(int playerRating, bool isPlayerWinner, int opponentRating)
		{
			//формулы сложные, к ним не лезем
			double exponent = (opponentRating - playerRating) / 400.0;
			// Clamping keeps 10^x finite; any gap beyond 40000 points gives the same result as
			// 40000.
			double exponent_clamped = Math.Max(-100, Math.Min(100, exponent)); //чтобы не свалиться за диапазоны типа Double
			double p = Math.Pow(10, exponent_clamped);
			// Example: 1500 against 1500 gives exponent 0, p 1 and 0.5. The cap at 1500 is about
			// 46.67, so a win gives round(23.33) = 23 and a loss gives -23.
			double probabilityOfLosing = 1.0 / (1 + p);
			double valueToApply = (isPlayerWinner ? 1.0 : 0.0) - probabilityOfLosing;

			int delta = (int)Math.Round(GetMaxRatingDelta(playerRating) * valueToApply);
			// A zero result becomes +1, whether the player won or lost.
			if (delta == 0)
			{
				// На граничном рейтинги, когда разница между ними меньше 1, это надо добавить принудиетльно, чтобы рейтинг
				// не оставался вечно не изменным.
				delta = 1;
			}

			// Example: 1410 losing 23 would reach 1387, so delta becomes -10 and lands exactly on
			// 1400. A player already below 1400 gets a positive delta that lifts them to 1400.
			if (playerRating + delta < GetMinimalRating())
			{
				//нельзя сваливаться ниже MIN
				delta = GetMinimalRating() - playerRating;
			}

			return delta;
		}

		/// <summary>
		/// Scales GameParameters.pvpMaxRatingChange instead of the rating-based cap, and has no
		/// zero-to-one adjustment.
		/// </summary>
		private static int CalculateRatingDeltaOldWithMaximumForWin(int playerRating, bool isPlayerWinner, int opponentRating)
		{
			//формулы сложные, к ним не лезем
			double exponent = (opponentRating - playerRating) / 400.0;   
			double exponent_clamped = Math.Max(-100, Math.Min(100, exponent)); //чтобы не свалиться за диапазоны типа Double
			double p = Math.Pow(10, exponent_clamped); 
			double probabilityOfLosing = 1.0 / (1 + p);
			double valueToApply = isPlayerWinner ? 1.0 : 0.0 - probabilityOfLosing;          
			 
			int delta = (int)Math.Round(GameParameters.pvpMaxRatingChange * valueToApply);

			if (playerRating + delta < GetMinimalRating()) 
			{
				//нельзя сваливаться ниже MIN
				delta = GetMinimalRating() - playerRating;
			}

			return delta;
		}

		private static double GetMaxRatingDelta(int rating)
		{
			List<int> ratingThresholds = new List<int>(MaxRatingDeltaThresholds.Keys);

			int indexTo = -1;
			foreach (int threshold in ratingThresholds)
			{
				// indexTo ends at the index of the highest threshold that the rating reaches, or
				// -1 below 1400.
				if (rating >= threshold)
					++indexTo;
			}

			double maxRatingDelta = MAX_RATING_DELTA;
			if (indexTo >= 0)
			{
				if (indexTo == ratingThresholds.Count - 1)
				{
					// At 3000 or above, the cap stays at the last value, 5.
					maxRatingDelta = MaxRatingDeltaThresholds[ratingThresholds[indexTo]];
				}
				else
				{
					int indexFrom = indexTo + 1;
					int ratingFrom = ratingThresholds[indexTo];
					int ratingTo = ratingThresholds[indexFrom];

					int maxDeltaFrom = MaxRatingDeltaThresholds[ratingFrom];
					int maxDeltaTo = MaxRatingDeltaThresholds[ratingTo];

					// Example: 2250 lies between 2000 (30) and 2500 (15); fraction 250/500 = 0.5
					// gives 30 - 15 * 0.5 = 22.5.
					double fraction = (double)(rating - ratingFrom) / (double)(ratingTo - ratingFrom);
					maxRatingDelta = maxDeltaFrom + (maxDeltaTo - maxDeltaFrom) * fraction;
					if (maxRatingDelta < 1.0)
						maxRatingDelta = 1.0;
				}
			}
			else
			{
				// Below 1400, the first entry's cap of 50 applies.
				maxRatingDelta = MaxRatingDeltaThresholds[ratingThresholds[0]];
			}

			return maxRatingDelta;
		}
	}
}
