/// <summary>
/// Wraps one int in a class so it can be shared by reference.
/// </summary>
internal class IntHolder {
    public int Value;
    public IntHolder() {
    }
}
