// Stand-in for Unity's UnityEvent.
namespace UnityEngine.Events;

public class UnityEvent
{
    private System.Action calls;

    public void AddListener(System.Action call) => calls += call;
    public void Invoke() => calls?.Invoke();
}
