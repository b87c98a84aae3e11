#!/usr/bin/env python3
"""Plain stand-in for the game server and the game client, which can't be had here.

Usage: python3 stubs/dofus_peer.py PORT
Listens on 127.0.0.1:PORT, connects a client to itself, then reads standard input line by line:
  <TEXT   the server side sends TEXT and a zero byte
  >TEXT   the client side sends TEXT, '\\n' and a zero byte
and prints what each side receives. It only relays what it is given.
"""
import socket
import sys
import threading


def receive(name, sock):
    buffer = b""
    while data := sock.recv(4096):
        buffer += data
        while b"\0" in buffer:
            message, buffer = buffer.split(b"\0", 1)
            print(f"{name} received: {message.decode(errors='replace').rstrip(chr(10))}", flush=True)


def main():
    port = int(sys.argv[1])
    listener = socket.create_server(("127.0.0.1", port))
    client = socket.create_connection(("127.0.0.1", port))
    server, _ = listener.accept()
    receivers = [threading.Thread(target=receive, args=(name, sock))
                 for name, sock in (("server", server), ("client", client))]
    for receiver in receivers:
        receiver.start()
    for line in sys.stdin:
        line = line.rstrip("\r\n")
        if line.startswith("<"):
            server.sendall(line[1:].encode() + b"\0")
        elif line.startswith(">"):
            client.sendall(line[1:].encode() + b"\n\0")
    # Each side ends its sending; the receivers stop once they have read all the other side sent.
    for sock in (client, server):
        sock.shutdown(socket.SHUT_WR)
    for receiver in receivers:
        receiver.join()


if __name__ == "__main__":
    main()
