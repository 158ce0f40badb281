# Stand-in for SQL Server: answers the TDS login of Mono's SqlClient, for one user:password.
import socket, struct, sys, threading

def read(f):  # a message, up to the packet with the end bit
    data = b''
    while (head := f.read(8))[7:]:
        data += f.read(int.from_bytes(head[2:4], 'big') - 8)
        if head[1] & 1:
            return data

def serve(c):
    f = c.makefile('rb')
    send = lambda body: c.sendall(struct.pack('>BBHI', 4, 1, len(body) + 8, 256) + body)
    read(f)  # PRELOGIN: VERSION, ENCRYPTION 2 (none), MARS 0
    send(bytes.fromhex('000010000601001600010400170001ff0f00000000000200'))
    p = read(f)
    at = struct.unpack_from('<6H', p, 36)
    user, password = (p[at[i]:at[i] + 2 * at[i + 1]] for i in (2, 4))
    password = bytes((b ^ 165) >> 4 | (b ^ 165) << 4 & 255 for b in password)
    if user + b':\0' + password == sys.argv[2].encode('utf-16le'):
        # LOGINACK (TDS 7.4), DONE
        send(bytes.fromhex('ad0a000174000004000f000000fd' + '00' * 12))
        f.read()
    else:
        text = f"Login failed for user '{user.decode('utf-16le')}'.".encode('utf-16le')
        send(struct.pack('<BHiBBH', 170, 14 + len(text), 18456, 1, 14, len(text) // 2) + text
             + bytes(6) + bytes.fromhex('fd02' + '00' * 11))
    c.close()

server = socket.create_server(('127.0.0.1', int(sys.argv[1])))
print('ready', flush=True)
while True:
    threading.Thread(target=serve, args=(server.accept()[0],)).start()
