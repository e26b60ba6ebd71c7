/*
 * Declares general event delegates: parameterless, sender-only, and sender with cancel flag and
 * value.
 */
using System.ComponentModel;

public delegate void BasicEventHandler();
public delegate void SimpleEventHandler(object Sender);
public delegate void CancelValueEventHandler(object Sender, CancelEventArgs e, object Value);
