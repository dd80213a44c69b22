// Stand-in for the SpeechOne platform endpoint, a host that commands phone lines and is not
// rebuilt here. It listens on 127.0.0.1, port 8000, prints every event it receives with its JSON
// payload, answers each one with a "message" event, and gives the few replies that the client's
// calls wait for.
const http = require('http');
const { Server } = require('socket.io');

const httpServer = http.createServer();
const io = new Server(httpServer);

io.on('connection', (socket) => {
    socket.onAny((name, payload = null) => {
        console.log(name + ' ' + JSON.stringify(payload));
        socket.emit('message', { event: name, data: payload });
        switch (name) {
            case 'dial':
                if (payload && payload.number) {
                    socket.emit('callEvent', { type: 'PickUp' });
                } else {
                    socket.emit('err', 'dial: no number to call');
                }
                break;
            case 'playText':
                socket.emit('callControl', { type: 'FilePlayed' });
                socket.emit('transcription', { text: payload && payload.text });
                break;
            case 'changeLang':
            case 'changeConfLang':
                socket.emit('callControl', { type: 'LanguageChanged' });
                break;
            case 'endCall':
                socket.emit('callEvent', { type: 'HangUp' });
                break;
        }
    });
});

httpServer.listen(8000, '127.0.0.1', () => console.log('SpeechOne stand-in listening on 127.0.0.1:8000'));
