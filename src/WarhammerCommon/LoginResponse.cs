namespace WarhammerCommon.Login
{
    /// <summary>The login server's answer: an error, or the game server to go to.</summary>
    public class LoginResponse : WarhammerCommon.Protocol.IResponse
    {
        public SelroVan.Operations.LoginResponse.LoginError Error { get; set; }
        public string GameServerAdress { get; set; }
    }
}
