/*
 * Shows a countdown to the end of the current shop sale, reformatted every frame as one unit only:
 * days if any remain, else hours, else minutes, else seconds.
 */
using UnityEngine;

public class ShopSaleLeftTime : MonoBehaviour 
{
	public UILabel leftTimeCounter;
	public UILabel leftTimeLabel;

	public void SetSaleEndDay(int day)
	{
		UIUtils.SetActive(gameObject, day > GameUtils.CurrentDay());
	}

	public void Update()
	{
		// Full days after today plus the rest of today; for example, an end day three days from
		// now gives two full days plus the time until the next day.
		long leftTime = (OperationsCalculator.MILLISECONDS_IN_A_DAY * (ServerRequest.currentDiscountsEndDay - GameUtils.CurrentDay() - 1)) + GameUtils.TimeTillNextDay();
		leftTimeCounter.text = _getLeftTimeLabel(leftTime);
	}

	string _getLeftTimeLabel(long time)
	{
		time /= 1000;
		long days = time / 3600 / 24;
		if (days > 0)
		{
			return days + LocalizationUtils.LocalizeText("sale_days_left");
		} 

		time -= days * 3600 * 24;
		long hours = time / (3600);

		if (hours > 0)
		{
			return hours + LocalizationUtils.LocalizeText("sale_hours_left");
		}

		time -= hours * 3600;
		long mins = time / 60;

		if (mins > 0)
		{
			return mins + LocalizationUtils.LocalizeText("sale_minutes_left");
		}

		time -= mins * 60;
		return time + LocalizationUtils.LocalizeText("sale_seconds_left");

	}
}
