namespace DrateTo.ServiceInterfaces;

/// <summary>
/// How far an upload or download to a cloud drive has come; progress is in percent.
/// </summary>
public class TransferProgressChangedEventArgs(ulong bytesTransferred, ulong totalBytes, int progress, TransferStage stage) : EventArgs
{
    public ulong BytesTransferred { get; } = bytesTransferred;
    public ulong TotalBytes { get; } = totalBytes;
    public int Progress { get; } = progress;
    public TransferStage Stage { get; } = stage;
}

public enum TransferStage
{
    Transferring,
    LocalSaving,
    GoogleGet,
    GooglePost,
}
