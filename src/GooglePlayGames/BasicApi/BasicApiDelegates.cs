/*
 * Callback types for transforming byte buffers and for received invitations with an auto-accept
 * flag.
 */
namespace GooglePlayGames.BasicApi {
    public delegate byte[] BufferEncrypter(bool encrypt, byte[] data);

    public delegate void InvitationReceivedDelegate(GooglePlayGames.BasicApi.Multiplayer.Invitation invitation, bool shouldAutoAccept);
}
