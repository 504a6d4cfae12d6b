/* Stand-in for kernel32.dll's AttachConsole: the launcher already writes to
   the terminal it was started from, so there is nothing to attach. */
int AttachConsole(int process_id)
{
    return 1;
}
