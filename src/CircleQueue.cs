/*
 * A fixed-capacity ring buffer: Push adds at the tail, and Pop removes from the head. Once the
 * buffer is full, Push overwrites the oldest item by moving head along with tail.
 */
using System.Text;

/// <summary>
/// 循环队列，尾部插入时，数据在尾部堆积，头部移除数据，主要用于创建数据保持固定的队列
/// </summary>
public class CircleQueue<T>
{
    T[] data;
    int head;
    int tail;
    int size;
    /// <summary>
    /// 创建循环队列
    /// </summary>
    /// <param name="cap"> 队列容量</param>
    public CircleQueue(int cap)
    {
        data = new T[cap];
        head = 0;
        tail = 0;
        size = 0;
    }

    public int Count
    {
        get { return size; }
    }

    /// <summary>
    /// 从队列的尾部插入
    /// 头指针固定，尾指针每次插入下移
    /// </summary>
    /// <param name="val"></param>
    public void Push(T val)
    {
        data[tail] = val;
        tail = NextIndex(tail);
        // Full-queue example with capacity 3: after a, b and c, pushing d writes slot 0, tail
        // becomes 1 and head follows to 1, so the order reads b, c, d.
        if (size == data.Length)
        {
            head = tail;
        }
        else
        {
            size++;
        }
    }
    /// <summary>
    /// 从队列的投部移除
    /// 头指针每次移除后下移，尾指针不变
    /// </summary>
    /// <param name="val"></param>
    public bool Pop(out T val)
    {
        val = default(T);
        if (size == 0)
        {
            return false;
        }
        val = data[head];
        data[head] = default(T);
        head = NextIndex(head);
        size--;
        return true;
    }

    /// <summary>
    /// Returns default(T) when the queue is empty, which looks the same as a stored default value;
    /// use Pop(out) to tell them apart.
    /// </summary>
    public T Pop()
    {
        T tmp;
        Pop(out tmp);
        return tmp;
    }
    /// <summary>
    /// 从head头数的索引来取值，比如索引为1，则是取队列前面的第二个值
    /// </summary>
    /// <param name="idx">队列头部开始的索引，从0开始</param>
    /// <returns></returns>
    public T this[int idx]
    {
        // The index is counted from head and wraps around, but it is not checked against Count.
        get { return data[(head + idx) % data.Length]; }
    }

    int NextIndex(int idx)
    {
        return (idx + 1 < data.Length) ? idx + 1 : 0;
    }

    int PrevIndex(int idx)
    {
        return (idx == 0) ? data.Length - 1 : idx - 1;
    }

    public override string ToString()
    {
        var sb = new StringBuilder();
        sb.Append(base.ToString());
        sb.Append("{ ");
        // Prints slots in storage order rather than queue order, including slots that Pop has
        // cleared.
        for (int i = 0; i < data.Length; i++)
        {
            if (i != 0)
                sb.Append(", ");
            sb.Append(data[i]);
        }
        sb.Append(" }");
        return sb.ToString();
    }

    public T TailValue
    {
        get { return size > 0 ? data[PrevIndex(tail)] : default(T); }
    }

    public T FrontValue
    {
        get { return size > 0 ? data[head] : default(T); }
    }
}
