using SelroVan.Rating;
using Xunit;

public class RatingTests
{
    [Fact]
    public void EqualPlayersWinAndLoseHalfTheCapAndTheFloorHolds()
    {
        Assert.Equal(25, ELORating.CalculateRatingDelta(1400, true, 1400));
        // the cap falls from 50 at 1400 to 30 at 2000 and 15 at 2500: 43.3 at 1600, 22.5 at 2250
        Assert.Equal(-22, ELORating.CalculateRatingDelta(1600, false, 1600));
        Assert.Equal(11, ELORating.CalculateRatingDelta(2250, true, 2250));
        // a loss never takes a player under the minimal rating
        Assert.Equal(-10, ELORating.CalculateRatingDelta(1410, false, 1410));
        // a far weaker opponent's loss still moves the rating by one
        Assert.Equal(1, ELORating.CalculateRatingDelta(2900, true, 1400));
    }
}
