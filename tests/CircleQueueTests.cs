/*
 * Checks a fixed-capacity ring queue: pushing past capacity drops the oldest items, reads follow
 * queue order, and an empty queue returns defaults.
 */
using Xunit;

public class CircleQueueTests
{
    [Fact]
    public void pushPastCapacityDropsTheOldestAndWrapsTheIndex()
    {
        var queue = new CircleQueue<int>(3);
        for (int i = 1; i <= 5; i++)
            queue.Push(i);

        Assert.Equal(3, queue.Count);
        Assert.Equal(3, queue.FrontValue);
        Assert.Equal(5, queue.TailValue);
        Assert.Equal(new[] { 3, 4, 5 }, new[] { queue[0], queue[1], queue[2] });
        // ToString shows the raw slots, not queue order. With capacity 3, pushes 1, 2 and 3 fill
        // slots 0 to 2, then 4 and 5 overwrite slots 0 and 1, leaving { 4, 5, 3 }.
        Assert.EndsWith("{ 4, 5, 3 }", queue.ToString());

        Assert.Equal(3, queue.Pop());
        Assert.True(queue.Pop(out int next));
        Assert.Equal(4, next);
        Assert.Equal(5, queue.FrontValue);
    }

    [Fact]
    public void anEmptyQueueGivesDefaults()
    {
        var queue = new CircleQueue<string>(2);
        Assert.False(queue.Pop(out string value));
        Assert.Null(value);
        Assert.Null(queue.FrontValue);
        Assert.Null(queue.TailValue);
    }
}
