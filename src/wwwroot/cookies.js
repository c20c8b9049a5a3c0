// Browser side of ServicioDeCookies: WriteCookie.WriteCookie(clave, valor, expira) and ReadCookie.ReadCookie(clave).
window.WriteCookie = {
    WriteCookie: function (clave, valor, expira) {
        document.cookie = encodeURIComponent(clave) + "=" + encodeURIComponent(valor) +
            "; expires=" + new Date(expira).toUTCString() + "; path=/";
    }
};

window.ReadCookie = {
    ReadCookie: function (clave) {
        var prefijo = encodeURIComponent(clave) + "=";
        var cookie = document.cookie.split("; ").find(function (c) { return c.indexOf(prefijo) === 0; });
        return cookie ? decodeURIComponent(cookie.substring(prefijo.length)) : null;
    }
};
