/*
 * Stand-in for the Wonderware InTouch heap manager (wwheap.dll), which this machine lacks; built as
 * libwwheap.so beside the program. Called functions only: registration always succeeds.
 */
int wwHeap_Register(int hWnd, short *notifyMessage)
{
    *notifyMessage = 0;
    return 1;
}
