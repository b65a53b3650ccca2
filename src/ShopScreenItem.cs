/*
 * Fills one shop tile with a credits amount and a price, and shows strike-through old values,
 * discount badges and glow when a sale applies. SetPrice first rebuilds the pre-discount price
 * from the numeric price value. If that does not parse, it falls back to GetOriginalPrice, which
 * works backwards from the formatted store string and keeps its decimal separator and
 * space-grouped thousands.
 */
using System.Text;
using System;
using UnityEngine;

public class ShopScreenItem : MonoBehaviour
{
	public UILabel priceLabel;
	public UILabel salePriceLabel;
	public UILabel nameLabel;
	public UILabel saleCreditsValue;
	public GameObject saleCreditsImage;
	public UILabel discountCreditsLabel;
	public GameObject saleImage;
	public UILabel discountLabel;
	public GameObject saleGlowEffect;
	public GameObject salePriceStrikeThrough;

	public void HideDiscountEffects()
	{
		UIUtils.SetActive(saleCreditsImage, false);
		UIUtils.SetActive(saleCreditsValue.gameObject, false);
		UIUtils.SetActive(saleGlowEffect, false);
	}

	public void SetValue(int credits, int oldCredits)
	{
		nameLabel.text = credits.ToString();
		// Below 100 old credits no bonus is shown: only the name label is set, and the sale
		// widgets keep whatever state they had.
		if (oldCredits < 100)
			return;

		// Change relative to the old amount; for example, 150 against 100 gives +50%, and a
		// smaller new amount gives a negative value with no plus sign.
		int sale = (int)((credits / (float)oldCredits - 1) * 100);
		UIUtils.SetActive(saleCreditsValue.gameObject, true);
		saleCreditsValue.text = "[s] " + oldCredits + " [/s]";
		UIUtils.SetActive(saleCreditsImage, true);
		discountCreditsLabel.text = (sale > 0 ? "+" : string.Empty) + sale + "%";
		UIUtils.SetActive(saleGlowEffect, true);
	}

	public void SetPrice(string price, string priceValue, string currencyCode, int discount)
	{
		price = price.Replace("₽", currencyCode);
		// Only discounts strictly between 0 and 100 count, which also keeps the divisor 100 -
		// discount in the original-price math above zero.
		if (discount > 0 && discount < 100)
		{
			discountLabel.text = "-" + discount + "%";
			UIUtils.SetActive(saleImage, true);
			UIUtils.SetActive(saleGlowEffect, true);

			salePriceLabel.text = price;
			UIUtils.SetActive(salePriceLabel.gameObject, true);

			string original = GetOriginalPriceFromPriceValue(priceValue, discount);
			if (original.Length == 0)
			{
				original = GetOriginalPrice(price, discount);
			} else
			{
				original = original + " " + currencyCode;
			}
			priceLabel.text = "[s]" + original + "[/s]";
		} else
		{
			UIUtils.SetActive(saleImage, false);
			priceLabel.text = price;
		}
	}

	public static string GetOriginalPriceFromPriceValue(string priceValue, int discount)
	{
		string original = string.Empty;
		float priceDecimal = 0;
		if (float.TryParse(priceValue, out priceDecimal))
		{
			// Undoes the discount as price * 100 / (100 - d); for example, 7 at 30% gives 10.00.
			priceDecimal = priceDecimal * 100 / (100 - discount);
			original = priceDecimal.ToString("F");
		}
		return original;
	}

	public static string GetOriginalPrice(string price, int discount)
	{
		int digitBegin = -1;
		int digitLast = -1;
		for (int i = 0; i < price.Length; i++)
		{
			if (char.IsDigit(price[i]))
			{
				if (digitBegin == -1)
				{
					digitBegin = i;
				}
				digitLast = i;
			}
		}

		if (digitBegin == -1)
		{
			Debug.LogError("Price " + price + " don't contain digits");
			return string.Empty;
		}

		// The slice from the first to the last digit keeps inner separators and spaces but drops
		// any currency text around the number.
		string priceValue = price.Substring(digitBegin, digitLast - digitBegin + 1);

		char delimiter = ' ';
		bool withWhiteSpaces = false;
		foreach (char c in priceValue)
		{
			if (!char.IsDigit(c) && !char.IsWhiteSpace(c))
			{
				// The last character that is neither a digit nor a space becomes the decimal
				// separator; for example, "1 299,00" yields ','. A price with no such character,
				// like "299", is rejected below.
				delimiter = c;
			}
			withWhiteSpaces |= char.IsWhiteSpace(c);
		}

		if (delimiter == ' ')
		{
			Debug.LogError("Price " + price + " don't contain separator");
			return string.Empty;
		}

		string priceIntegerPart = _removeWhiteSpaces(priceValue.Substring(0, priceValue.IndexOf(delimiter)));
		string priceFractionalPart = _removeWhiteSpaces(priceValue.Substring(priceValue.IndexOf(delimiter) + 1));
		if (priceIntegerPart.Length == 0 || priceFractionalPart.Length == 0)
		{
			Debug.LogError("Price " + price + " has bad integer or fractional part");
			return string.Empty;
		}

		int integer = 0;
		int.TryParse(priceIntegerPart, out integer);
		int fractional = 0;
		int.TryParse(priceFractionalPart, out fractional);
		// For example, parts "1299" and "50" give 1299 + 50 / 100 = 1299.5.
		double original = integer + fractional / Math.Pow(10, priceFractionalPart.Length);

		original = original * 100 / (100 - discount);
		// Two decimals, with '.' swapped for the price's own separator.
		string originalPriceValue = string.Format("{0:0.00}", original).Replace('.', delimiter);
		if (withWhiteSpaces)
		{
			int indexDelimiter = originalPriceValue.IndexOf(delimiter);
			// Walks left from the digit just before the separator and inserts a space after every
			// third digit; for example, "12345,00" becomes "12 345,00".
			indexDelimiter--; // integral part only must be separated
			int iterInBlock = 0;
			while (indexDelimiter >= 0)
			{
				if (iterInBlock > 0 && iterInBlock % 3 == 0)
				{
					originalPriceValue = originalPriceValue.Insert(indexDelimiter + 1, " ");
				}
				indexDelimiter--;
				iterInBlock++;
			}
		}
		// Only the numeric part is replaced, so the surrounding currency text stays as in the
		// store string.
		return price.Replace(priceValue, originalPriceValue);
	}

	private static string _removeWhiteSpaces(string s)
	{
		StringBuilder t = new StringBuilder();
		for (int i = 0; i < s.Length; i++)
		{
			if (!char.IsWhiteSpace(s[i]))
			{
				t.Append(s[i]);
			}
		}
		return t.ToString();
	}
}
